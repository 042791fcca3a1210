// Stand-in for Prime31's Google in-app billing plugin (the store, not rebuilt). No catalogue here: inventory
// answers owned purchases, no SKU details. A purchase is cancelled (unpaid) unless a test's own call to
// AnswerNextPurchasePaid pays the next one; an owned product answers 7.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId, originalJson, signature;
	}

	public class GoogleSkuInfo
	{
		public string productId, title, price, priceCurrencyCode;
		public long priceAmountMicros;
	}

	public static class GoogleIABManager
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent, queryInventoryFailedEvent, consumePurchaseFailedEvent;
		public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static Action<GooglePurchase> purchaseSucceededEvent, consumePurchaseSucceededEvent;
		public static Action<string, int> purchaseFailedEvent;
	}

	public static class GoogleIAB
	{
		internal static List<GooglePurchase> owned = new List<GooglePurchase>();
		internal static bool nextPaid, verifySignatures;

		public static void AnswerNextPurchasePaid() { nextPaid = true; }

		public static void init(string publicKey) { GoogleIABManager.billingSupportedEvent?.Invoke(); }
		public static void setAutoVerifySignatures(bool verify) { verifySignatures = verify; }

		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.queryInventorySucceededEvent?.Invoke(owned.Where(p => skus.Contains(p.productId)).ToList(), new List<GoogleSkuInfo>());
		}

		public static void purchaseProduct(string sku)
		{
			bool isOwned = owned.Any(p => p.productId == sku), paid = nextPaid && !isOwned;
			nextPaid = false;
			Host.Print("[store] buy " + sku + (verifySignatures ? " (signature checked): " : ": ") + (isOwned ? "already owned" : paid ? "paid" : "cancelled"));
			if (!paid)
			{
				GoogleIABManager.purchaseFailedEvent?.Invoke(isOwned ? "Item already owned" : "User cancelled", isOwned ? 7 : 1);
				return;
			}
			GooglePurchase purchase = new GooglePurchase { productId = sku, originalJson = "{\"productId\":\"" + sku + "\"}", signature = "" };
			owned.Add(purchase);
			GoogleIABManager.purchaseSucceededEvent?.Invoke(purchase);
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase = owned.Find(p => p.productId == sku);
			if (purchase == null)
			{
				GoogleIABManager.consumePurchaseFailedEvent?.Invoke("Item not owned: " + sku);
				return;
			}
			owned.Remove(purchase);
			GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(purchase);
		}
	}

	public static class Utils
	{
		public static void logObject(object value) { Debug.Log(JsonSerializer.Serialize(value, new JsonSerializerOptions { IncludeFields = true })); }
	}
}
