/*
 * Nothing is granted at purchase time: a paid product only leads to a consume call, and Billing
 * hears of success only when that consume reports back. isInited is the only shared state, and
 * init must run before the plug-in events reach these handlers.
 */
using UnityEngine;

/// <summary>
/// Joins the billing plug-in to Billing: a paid purchase is consumed, a consumed one reaches
/// Billing.ConsumeSuccess, and a failed one Billing.onPurchasesError.
/// </summary>
public static class GPaymnetManager {

	public static bool isInited = false;

	public static void init () {
		// isInited turns true only in OnBillingConnected, after the store reports a successful
		// setup.
		if (isInited) {
			return;
		}
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
	}

	public static void consume (string id) {
		SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(id);
	}

	static void OnBillingConnected (BillingResult result) {
		isInited = result.isSuccess;
	}

	static void OnProductPurchased (BillingResult result) {
		if (result.isSuccess) {
			// Billing is not told yet; the reward waits for the consume result.
			consume(result.productId);
		} else {
			Singleton<Billing>.Instance.onPurchasesError(result.productId);
		}
	}

	static void OnProductConsumed (BillingResult result) {
		if (result.isSuccess) {
			Singleton<Billing>.Instance.ConsumeSuccess(result.productId);
		} else {
			Singleton<Billing>.Instance.onPurchasesError(result.productId);
		}
	}
}
