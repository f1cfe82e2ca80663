/*
 * Routes shop purchase and consume requests for product ids to the Android in-app purchase
 * manager. Store callbacks become SendMessage calls on the "Panel_Shop" scene object, and
 * successful consumes also send analytics events. Consume does nothing until init has set
 * GPaymnetManager's ready flag, while Purchase forwards the id either way. The "firstBuy"
 * PlayerPrefs key is the only state kept between runs.
 */
using UnityEngine;

public class Billing : Singleton<Billing>{

	void Start () {
	}


	public void init () {
		GPaymnetManager.init();
	}

	public void Purchase(string pid) {
		Debug.Log("Purchase Purchase Purchase Purchase");
		// Both branches forward pid to the purchase manager; the ready flag only changes which
		// message is logged.
		if(GPaymnetManager.isInited) {
			Debug.Log("---------   GPaymnetManager.isInited --------------");
			SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(pid);
		} else {
			Debug.Log("Error PaymnetManagerExample not yet inited");
			SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(pid);
		}
	}


	public void Consume(string pid) {
		if(GPaymnetManager.isInited) {
			// Only products the store inventory reports as purchased are consumed; any other
			// request is just logged and dropped.
			if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(pid)) {
				GPaymnetManager.consume(pid);
			} else {
				Debug.Log("Error You do not own product to consume it");
			}
		} else {
			Debug.Log("Error PaymnetManagerExample not yet inited");
		}
	}


	public void onPurchasesComplete(string pid) {
		Debug.Log("onPurchasesComplete---------- " + pid + " ------------------");

	}

	public void onPurchasesSuccess(string pid) {
		Debug.Log("onPurchasesError-------- " + pid + " ------------------");

	}
	public void onPurchasesError(string pid) {
		Debug.Log("onPurchasesError-------- " + pid + " ------------------");

		// GameObject.Find returns null when no active object is named Panel_Shop, so this call
		// needs the shop panel to be in the scene.
		GameObject.Find("Panel_Shop").SendMessage("viewFailed");

	}

	public void ConsumeSuccess(string pid) {
		
		Debug.Log("ConsumeSuccess--------- " + pid + " ------------------");
		// Each check is independent and matches by substring, so a pid containing "em65" sends
		// buyRubyComplete, and a pid matching several substrings sends one message per match.
		if(pid.Contains("em22")) {
			GameObject.Find("Panel_Shop").SendMessage("buyRubyComplete");
		}

		
		if(pid.Contains("em65")) {
			GameObject.Find("Panel_Shop").SendMessage("buyRubyComplete");
		}

		if(pid.Contains("em150")) {
			GameObject.Find("Panel_Shop").SendMessage("buyRubyComplete");
		}

		if(pid.Contains("em500")) {
			GameObject.Find("Panel_Shop").SendMessage("buyRubyComplete");
		}

		if(pid.Contains("em1000")) {
			GameObject.Find("Panel_Shop").SendMessage("buyRubyComplete");
		}	

		if(pid.Contains("em1800")) {
			GameObject.Find("Panel_Shop").SendMessage("buyRubyComplete");
		}	

		if(pid.Contains("1item10")) {
			GameObject.Find("Panel_Shop").SendMessage("buyItemComplete");
		}	

		if(pid.Contains("2item10")) {
			GameObject.Find("Panel_Shop").SendMessage("buyItemComplete");
		}	

		if(pid.Contains("3item10")) {
			GameObject.Find("Panel_Shop").SendMessage("buyItemComplete");
		}		
	
		if(pid.Contains("4item10")) {
			GameObject.Find("Panel_Shop").SendMessage("buyItemComplete");
		}		
		
		if(pid.Contains("5item")) {
			GameObject.Find("Panel_Shop").SendMessage("buyItemComplete");
		}

		if(pid.Contains("6item")) {
			GameObject.Find("Panel_Shop").SendMessage("buyItemComplete");
		}

		/////////////분석 firstBuy

		int isFirst = PlayerPrefs.GetInt("firstBuy");
		// GetInt returns 0 for a missing key, so the first consume ever logs a FirstPurchase event
		// and stores 1; every later consume logs Purchase.
		if(isFirst != 1) {
			SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("FirstPurchase", GPGS.Instance.countryCode, Vars.clearStage.ToString(), pid, "1");
			PlayerPrefs.SetInt("firstBuy", 1);
		} else {
			SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("Purchase", GPGS.Instance.countryCode, Vars.clearStage.ToString(), pid, "1");

		}
	}

}
