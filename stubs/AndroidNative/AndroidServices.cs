// Stand-in for the plug-in's ads, analytics, native dialog and rating page: each records what it was asked.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidDialogResult { YES, NO }

public class AndroidDialog
{
	/// <summary>Every dialog shown, as "title: message".</summary>
	public static List<string> shown = new List<string>();

	public Action<AndroidDialogResult> OnComplete;

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		shown.Add(title + ": " + message);
		Debug.Log("Dialog stand-in: " + title + ": " + message + " [" + yes + "/" + no + "]");
		return new AndroidDialog();
	}
}

public static class AndroidNativeUtility
{
	public static List<string> opened = new List<string>();

	public static void OpenAppRatingPage(string url)
	{
		opened.Add(url);
		Debug.Log("Rating page stand-in: " + url);
	}
}

public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics>
{
	/// <summary>Every event sent, its fields joined by commas.</summary>
	public List<string> events = new List<string>();

	public void SendEvent(params object[] fields)
	{
		events.Add(string.Join(",", fields));
		Debug.Log("Analytics stand-in: " + events[events.Count - 1]);
	}
}

public class AndroidAdBanner
{
	public bool visible;

	public void Show() { visible = true; }
	public void Hide() { visible = false; }
}

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
	/// <summary>No ad is ever loaded here.</summary>
	public bool isInterstitialReady { get { return false; } }

	public AndroidAdBanner CreateAdBanner() { return new AndroidAdBanner(); }

	public void ShowInterstitialAd()
	{
		Debug.Log("AdMob stand-in: no interstitial is ready");
	}
}
