/*
 * Connects the game's product list to Google Play in-app billing through GoogleIAB. Start builds
 * one product entry per build-configuration definition, subscribes to the GoogleIABManager events
 * and initializes billing with the license key. When billing is reported as supported, an
 * inventory query fills in titles and prices from the store's SKUs and sends owned purchases
 * through registerPurchase. Consumable products are consumed first and only count as purchased
 * once the consume succeeds. productPurchased then stores a per-product count, may disable ads and
 * raises productPurchasedEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using SimpleJSONMoehre;

/// <summary>
/// Runtime entry for one store product: the identifier and consumable flag come from the build
/// configuration, while title, price and currency stay null until a successful inventory query
/// fills them in.
/// </summary>
public class GameEngineInAppPurchaseProduct {
	public string productIdentifier;
	public string title;
	public string price;
	public string currencySymbol;
	public string formattedPrice;
	public bool isConsumable;
	public string currencyCode;
	public decimal priceDecimal;
}

/// <summary>
/// Serializable so it can be edited in the build configuration; when disablesAds is set, buying
/// this product sets ads as disabled permanently in productPurchased.
/// </summary>
[System.Serializable]
public class GameEngineInAppProductDefinition {
	public string identifier;
	public bool isConsumable;
	public bool disablesAds;
}

[Prefab("")]

public class GameEngineInAppPurchase : GameEngineSingleton<GameEngineInAppPurchase> {
	/// <summary>
	/// Set to true in Start before the store has answered; only billingNotSupportedEvent clears it,
	/// and after that PurchaseProduct returns false.
	/// </summary>
	[HideInInspector]
	public bool billingSupported;
	[HideInInspector]
	public List<GameEngineInAppPurchaseProduct> availableProducts = null;
	
	/// <summary>
	/// Same identifiers and order as availableProducts; every inventory query sends this list as an
	/// array.
	/// </summary>
	public List<string> availableProductsIdentifiers = null;
	
	/// <summary>
	/// Raised with the product identifier when a non-consumable purchase is registered or a
	/// consumable is consumed.
	/// </summary>
	static public event System.Action<string> productPurchasedEvent;
	/// <summary>
	/// Raised with lastTriedPurchaseProduct, which is null if RestorePurchases ran after the last
	/// purchase attempt.
	/// </summary>
	static public event System.Action<string> productFailedEvent;
	
	/// <summary>
	/// Set once an inventory query returns at least one SKU; until then, every resume from pause
	/// queries the inventory again.
	/// </summary>
	private bool productsListReceivedSuccessfully = false;
	/// <summary>
	/// The purchase failure callback only carries an error and a response code, so this field is
	/// how a failure is tied to a product.
	/// </summary>
	private string lastTriedPurchaseProduct = null;
	
	void Start() {
		availableProducts = new List<GameEngineInAppPurchaseProduct>();
		availableProductsIdentifiers = new List<string>();
		
		int cnt = 0;
		foreach(GameEngineInAppProductDefinition prod in GameEngine.buildConfiguration.inAppProducts)
		{
			GameEngineInAppPurchaseProduct p = new GameEngineInAppPurchaseProduct();
			p.productIdentifier = prod.identifier;
			p.title= null;
			p.price = null;
			p.formattedPrice = null;
			p.currencySymbol= null;
			p.isConsumable = prod.isConsumable;
			cnt = cnt + 1;
			availableProducts.Add(p);
			availableProductsIdentifiers.Add(prod.identifier);
		}
		
		billingSupported = true;
        
		// Listen to all billing events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		
		// Prepare the In-App Billing system
		GoogleIAB.init( GameEngine.buildConfiguration.android_googleLicenseKey );
	}
	
	/// <summary>
	/// The result arrives in queryInventorySucceededEvent, where each owned known product goes
	/// through registerPurchase. A non-consumable is therefore counted again by productPurchased on
	/// every restore.
	/// </summary>
	public void RestorePurchases()
	{
		lastTriedPurchaseProduct = null;
		if(availableProductsIdentifiers!=null) GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
	}
	
	/// <summary>
	/// Returns false and logs when there is no product list, when the index is past its end, or
	/// when the identifier at that index is empty.
	/// </summary>
	public bool PurchaseProduct(int index) {
		if ((GameEngine.buildConfiguration.inAppProducts == null) || (GameEngine.buildConfiguration.inAppProducts.Length <= index) || string.IsNullOrEmpty(GameEngine.buildConfiguration.inAppProducts[index].identifier)) {
			Debug.LogWarning("GameEngineInAppPurchase: Can't purchase index " + index + ", not set");
			
			return false;
		}
		
		return PurchaseProduct(GameEngine.buildConfiguration.inAppProducts[index].identifier);
	}
	
	/// <summary>
	/// Returning true only means the request was handed to the store; the outcome arrives later
	/// through the purchase events.
	/// </summary>
	public bool PurchaseProduct(string productId) {
		GameEngineInAppPurchaseProduct product = GetProductByIdentifier(productId);
		
		if (product == null)
			return false;
		
		if(!billingSupported)
		{
			return false;
		}
		((GameEngineAnalytics) GameEngineAnalytics.Instance).LogEvent("InApp Purchase Request", new Dictionary<string, object> {{"Product", product.productIdentifier}});
		
		lastTriedPurchaseProduct = product.productIdentifier;
		// The remote patch key defaults to true, so signatures are auto-verified unless the patch
		// sets it to false.
		if( ((GameEnginePatch) GameEnginePatch.Instance).plist.getBool("PurchaseDialog/Signature",true) == false)
		{
			GoogleIAB.setAutoVerifySignatures(false);
		}
		else
		{
			GoogleIAB.setAutoVerifySignatures(true);
		}
		
		GoogleIAB.purchaseProduct(product.productIdentifier);
		
		return true;
	}
	
	public void ConsumeProduct(string productId) {
		GameEngineInAppPurchaseProduct product = GetProductByIdentifier(productId);
		
		if (product == null)
			return;
		
		GoogleIAB.consumeProduct(product.productIdentifier);
	}
	
	/// <summary>
	/// Key example: product "coins" with appendix "x" reads "PurchaseCount_coins_x", and a null
	/// appendix reads "PurchaseCount_coins". A key that is not stored reads as 0.
	/// </summary>
	public int GetProductPurchaseCount(string productId, string appendix)
	{
		if(appendix != null)
		return ((GameEngineStorage) GameEngineStorage.Instance).plist.getInt("PurchaseCount_" + productId + "_" + appendix, 0);
		else
		return ((GameEngineStorage) GameEngineStorage.Instance).plist.getInt("PurchaseCount_" + productId, 0);
	}
	
	/// <summary>
	/// Adds 1 and saves storage right away. productPurchased passes a null appendix, so only the
	/// plain key grows there.
	/// </summary>
	public void IncProductPurchaseCount(string productId, string appendix)
	{
		if(appendix != null)
		((GameEngineStorage) GameEngineStorage.Instance).plist.addInt("PurchaseCount_" + productId + "_" + appendix, 1);
		else
		((GameEngineStorage) GameEngineStorage.Instance).plist.addInt("PurchaseCount_" + productId, 1);
		
		((GameEngineStorage) GameEngineStorage.Instance).Save();
	}
	
	/// <summary>
	/// Checks every definition, so any matching entry with disablesAds turns ads off, and this
	/// happens before the count is increased and listeners are told.
	/// </summary>
	private void productPurchased(string productId) {
		foreach (GameEngineInAppProductDefinition product in GameEngine.buildConfiguration.inAppProducts) {
			if (product.identifier == productId && product.disablesAds) {
				GameEngineAds.Instance.adsDisabledPermanently = true;
			}
		}
		
		IncProductPurchaseCount(productId, null);
		if (productPurchasedEvent != null) {
			productPurchasedEvent(productId);
		}
	}
	
	private void productFailed(string productId) {
		if (productFailedEvent != null) {
			productFailedEvent(productId);
		}
	}
	
	/// <summary>
	/// Linear search that returns the first entry with an equal identifier, or null for an unknown
	/// one.
	/// </summary>
	public GameEngineInAppPurchaseProduct GetProductByIdentifier(string productId) {
		foreach (GameEngineInAppPurchaseProduct product in availableProducts) {
			if (product.productIdentifier == productId) {
				return product;
			}
		}
		return null;
	}
	
	public bool isProductAvailable(string productId) {
		foreach (GameEngineInAppPurchaseProduct product in availableProducts) {
			if (product.productIdentifier == productId) {
				return true;
			}
		}
		return false;
	}
	
	#region Event Listeners
	
	/// <summary>
	/// The first inventory query starts here, after the store confirms billing.
	/// </summary>
	void billingSupportedEvent()
	{
		Debug.Log( "GameEngineInAppPurchase: Billing supported" );
		if(availableProductsIdentifiers!=null) GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
	}
	
	
	void billingNotSupportedEvent( string error )
	{
		billingSupported = false;
		Debug.Log( "billingNotSupportedEvent: " + error );
	}
	
	
	/// <summary>
	/// SKUs only update products already in the list. Owned purchases are then registered, which
	/// may consume them or raise purchase events.
	/// </summary>
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log ( string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
		Prime31.Utils.logObject ( purchases );
		Prime31.Utils.logObject( skus );
		
		// when we get these events, its safe to enable the purchase button
		if(skus.Count>0) productsListReceivedSuccessfully = true;
		
		// update the products list to the correct prices and whatnot
		foreach( GoogleSkuInfo sku in skus)
		{
			//no "index" needed since each Product got his unique productId
			GameEngineInAppPurchaseProduct p = GetProductByIdentifier( sku.productId);
			//skip unknown products
			if(p==null) continue;
			p.productIdentifier = sku.productId;
			p.title = sku.title;
			p.price = sku.price;
			p.formattedPrice = sku.price;
			// Both currency fields receive the currency code string from the SKU.
			p.currencySymbol= sku.priceCurrencyCode;
			p.currencyCode= sku.priceCurrencyCode;
			// The store gives the price in millionths, so 1990000 micros becomes 1.99.
			p.priceDecimal = (decimal) sku.priceAmountMicros / 1000000m;
			
			Debug.Log( "GameEngineInAppPurchase: got " + p.productIdentifier + " " + p.title + " " + p.formattedPrice );
		}
		
		
		// register all products that were previously purchased
		
		foreach( GooglePurchase purchase in purchases )
		{
			GameEngineInAppPurchaseProduct p = GetProductByIdentifier( purchase.productId);
			//skip unknown products
			if(p == null) continue;
			
			registerPurchase(purchase.productId);
		}
	}
	
	
	void queryInventoryFailedEvent( string error )
	{
		Debug.Log( "queryInventoryFailedEvent: " + error );
	}
	
	
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	/// <summary>
	/// A consumable is not reported as purchased here. productPurchased waits for
	/// consumePurchaseSucceededEvent, and a failed consume only logs.
	/// </summary>
	void registerPurchase(string productId)
	{
		GameEngineInAppPurchaseProduct product = GetProductByIdentifier(productId);
		if (product == null) {
			return;
		}
		
		if(product.isConsumable) {
			//immediate consuming, so the product can be bought again
			ConsumeProduct(product.productIdentifier);
		}
		else {
			//Normal Product
			productPurchased(productId);
		}
	}
	
	/// <summary>
	/// Analytics only run for known products. The price is 0 if no SKU data has arrived, and the
	/// currency falls back to "EUR" when no currency code is known.
	/// </summary>
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		GameEngineInAppPurchaseProduct product = GetProductByIdentifier(purchase.productId);
		if(product!=null)
		{
			//Insert default values for events
			decimal tempPrice = decimal.Parse("0.0");
			string tempCurrency = "EUR";
			tempPrice = product.priceDecimal;
			if(product.currencyCode!=null)
			{
				tempCurrency = product.currencyCode;
			}
			
			((GameEngineAnalytics) GameEngineAnalytics.Instance).TrackTransaction(purchase.productId,tempPrice,tempCurrency, purchase.originalJson,purchase.signature);
			((GameEngineAnalytics) GameEngineAnalytics.Instance).PurchaseSuccess(purchase.productId);
		}
		
		registerPurchase(purchase.productId);
	}
	
	void purchaseFailedEvent( string error, int response )
	{
		Debug.Log( "purchaseFailedEvent: " + error + ", response: " + response );
		
		((GameEngineAnalytics) GameEngineAnalytics.Instance).PurchaseFailed(lastTriedPurchaseProduct, error, response);
		
		// Response 7 with a known last product reloads the inventory so the owned item is
		// registered, and no failure event is raised. If the product is unknown, the method
		// returns without raising one either.
		if(response == 7 && lastTriedPurchaseProduct != null && lastTriedPurchaseProduct!=null) {
			//Already owned => The item could not be restored because user bought it => load the owned purchases and count them as bought.
			GameEngineInAppPurchaseProduct product = GetProductByIdentifier(lastTriedPurchaseProduct);
			if (product == null) {
				return;
			}
			
			if(availableProductsIdentifiers!=null) GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
			return;
		}
		productFailed(lastTriedPurchaseProduct);
	}
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		productPurchased(purchase.productId);
	}
	
	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
	}
	
	
	#endregion
	
	/// <summary>
	/// When the app resumes before any SKUs have arrived, the inventory query is retried.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if(!paused && !productsListReceivedSuccessfully && availableProductsIdentifiers!=null)
		{
			GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
		}
	}
	
	/// <summary>
	/// Checks in order: the remote config switch, platform support from the build configuration,
	/// then at least one defined product.
	/// </summary>
	public bool ShouldShowInApps()
	{
		if(((GameEngineAppConfig) GameEngineAppConfig.Instance).appConfig.getBool("Pricing/InAppsDisabled", false))
		{ //serverside turned off Icons
			return false;
		}
		if (GameEngine.buildConfiguration.inAppSupported == false)
		{ //not supported on this platform
			return false;
		}
		if(GameEngine.buildConfiguration.inAppProducts == null || GameEngine.buildConfiguration.inAppProducts.Length == 0)
		{ //No Products defined
			return false;
		}
		return true;
	}
}
