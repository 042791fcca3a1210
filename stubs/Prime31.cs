// Stand-in for Prime31's Google in-app billing plugin (the store, not rebuilt). No catalogue here: inventory
// answers owned purchases, no SKU details. A purchase is cancelled (unpaid) unless a test's own call to
// AnswerNextPurchasePaid pays the next one; an owned product answers 7. With signature checking on, a paid
// purchase must verify against the key given to init; the store here signs nothing, so it fails verification.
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
		static string publicKey;

		public static void AnswerNextPurchasePaid() { nextPaid = true; }

		public static void init(string key)
		{
			publicKey = key;
			GoogleIABManager.billingSupportedEvent?.Invoke();
		}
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
			// As the plugin checks: with no key or no signature a purchase can't be verified.
			if (verifySignatures && (string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(purchase.signature)))
			{
				GoogleIABManager.purchaseFailedEvent?.Invoke("Signature verification failed for sku " + sku, -1003);
				return;
			}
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
