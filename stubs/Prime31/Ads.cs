// Stand-in for the Prime31 ChartBoost and AdMob plugins for Android: each call logs what the device
// would show, and the ad service, which accepts, answers with the plugin's events on a later frame
// (an interstitial gets cached unless a setting fails it, a banner is received). Only the members
// the game's scripts use.
using System;
using UnityEngine;

#pragma warning disable 67 // events the accepting service never raises (failures), kept for the subscribers

public static class ChartBoostAndroid
{
	/// <summary>Whether an interstitial is cached; set when the cache event fires, cleared when shown.</summary>
	public static bool cached;
	/// <summary>Setting: when true the next cache fails to load (used once).</summary>
	public static bool cacheFails;

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInTestMode)
	{
		Debug.Log("ChartBoostAndroid init: appId=" + appId);
	}

	public static void cacheInterstitial(string location)
	{
		Debug.Log("ChartBoostAndroid caching an interstitial: location=" + location);
		bool fails = cacheFails;
		cacheFails = false;
		Engine.Post(() => { if (fails) ChartBoostAndroidManager.failed(location); else ChartBoostAndroidManager.didCache(location); });
	}

	public static bool hasCachedInterstitial(string location)
	{
		return cached;
	}

	public static void showInterstitial(string location)
	{
		if (!cached)
		{
			Debug.Log("ChartBoostAndroid: no interstitial cached");
			Engine.Post(() => ChartBoostAndroidManager.failed(location));
			return;
		}
		cached = false;
		Debug.Log("ChartBoostAndroid shows a full-screen interstitial ad: location=" + location);
		Engine.Post(() => ChartBoostAndroidManager.finished(location));
	}
}

public static class ChartBoostAndroidManager
{
	public static event Action<string> didFinishInterstitialEvent;
	public static event Action<string> didCacheInterstitialEvent;
	public static event Action<string> didFailToLoadInterstitialEvent;

	internal static void didCache(string location)
	{
		ChartBoostAndroid.cached = true;
		didCacheInterstitialEvent?.Invoke(location);
	}

	internal static void finished(string location)
	{
		didFinishInterstitialEvent?.Invoke(location);
	}

	internal static void failed(string location)
	{
		didFailToLoadInterstitialEvent?.Invoke(location);
	}
}

public enum AdMobAndroidAd
{
	phone320x50
}

public enum AdMobAdPlacement
{
	BottomCenter
}

public static class AdMobAndroid
{
	public static void init(string publisherId)
	{
		Debug.Log("AdMobAndroid init: publisherId=" + publisherId);
	}

	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		Debug.Log("AdMobAndroid banner " + type + " at " + placement);
		Engine.Post(AdMobAndroidManager.received);
	}

	public static void hideBanner(bool shouldHide)
	{
		Debug.Log(shouldHide ? "AdMobAndroid banner hidden" : "AdMobAndroid banner shown");
	}

	public static void destroyBanner()
	{
		Debug.Log("AdMobAndroid banner removed");
	}
}

public static class AdMobAndroidManager
{
	public static event Action<string> failedToReceiveAdEvent;
	public static event Action receivedAdEvent;

	internal static void received()
	{
		receivedAdEvent?.Invoke();
	}
}
