// Stand-in for Google Play billing: it answers unpaid, so a purchase fails unless a test called TestPayNextPurchase.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingResult
{
	public bool isSuccess;
	public string productId;
}

public class GoogleProductTemplate
{
	public string SKU;
	public string price;
}

public class AndroidInventory
{
	/// <summary>The store's catalogue; the stand-in's store lists no products.</summary>
	public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
	public List<string> purchases = new List<string>();

	public bool IsProductPurchased(string SKU) { return purchases.Contains(SKU); }

	public GoogleProductTemplate GetProductDetails(string SKU) { return products.Find(p => p.SKU == SKU); }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static event Action<BillingResult> ActionProductPurchased = delegate { };
	public static event Action<BillingResult> ActionProductConsumed = delegate { };

	public AndroidInventory inventory = new AndroidInventory();
	bool payNext;

	public void loadStore()
	{
		ActionBillingSetupFinished(new BillingResult { isSuccess = true });
	}

	public void purchase(string SKU)
	{
		bool paid = payNext;
		payNext = false;
		if (paid) inventory.purchases.Add(SKU);
		Debug.Log("Billing stand-in: " + SKU + (paid ? " paid" : " not paid"));
		ActionProductPurchased(new BillingResult { isSuccess = paid, productId = SKU });
	}

	public void consume(string SKU)
	{
		ActionProductConsumed(new BillingResult { isSuccess = inventory.purchases.Remove(SKU), productId = SKU });
	}

	/// <summary>For tests only: the next purchase is paid.</summary>
	public void TestPayNextPurchase()
	{
		payNext = true;
	}
}
