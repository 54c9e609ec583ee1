/*
 * Initializes the Android interstitial plugin with the inspector's Android credentials and reports
 * readiness through AdController.chartBoostReady. The cache handler sets that flag and
 * showChartBoost clears it. location stays null until setLocation runs, so a call made after Start
 * leaves the first cache request without a location.
 */
using System;
using UnityEngine;

/// <summary>
/// Wraps the Android interstitial calls; the ad is cached once in Start and again after each one
/// finishes or fails to load, so at most one is ready at a time.
/// </summary>
[Serializable]
public class tsChartBoost : MonoBehaviour
{
	private string location;
	private bool adReady;
	public string appId_ios = string.Empty;
	public string appSignature_ios = string.Empty;
	public string appId_android = string.Empty;
	public string appSignature_android = string.Empty;
	/// <summary>
	/// Skips only the first cache in Start. Init still runs, and the finish and failure handlers
	/// still request new ads.
	/// </summary>
	public bool disable;
	[NonSerialized]
	public static string adAction = string.Empty;
	
	public virtual void Start()
	{
		if (appSignature_android == string.Empty)
		{
			Debug.LogError("var appSignature er ikke utfyllt!!");
		}
		if (appId_android == string.Empty)
		{
			Debug.LogError("var appId er ikke utfyllt!!");
		}
		ChartBoostAndroid.init(appId_android, appSignature_android, true);
		if (!disable)
		{
			ChartBoostAndroid.cacheInterstitial(location);
		}
	}
	
	public virtual void OnEnable()
	{
		ChartBoostAndroidManager.didFinishInterstitialEvent += didFinishInterstitialEvent;
		ChartBoostAndroidManager.didCacheInterstitialEvent += didCacheInterstitialEvent;
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent += didFailToLoadInterstitialEvent;
	}
	
	public virtual void OnDisable()
	{
		ChartBoostAndroidManager.didFinishInterstitialEvent -= didFinishInterstitialEvent;
		ChartBoostAndroidManager.didCacheInterstitialEvent -= didCacheInterstitialEvent;
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent -= didFailToLoadInterstitialEvent;
	}
	
	public virtual void didFailToLoadInterstitialEvent(string param)
	{
		Debug.Log("didFailToLoadInterstitialEvent");
		// Requests another ad right away, so a failed load is retried with no delay or limit.
		ChartBoostAndroid.cacheInterstitial(location);
	}
	
	public virtual void didFinishInterstitialEvent(string param)
	{
		Debug.Log("didFinishInterstitialEvent: " + param);
		adAction = param;
		ChartBoostAndroid.cacheInterstitial(location);
	}
	
	public virtual void didCacheInterstitialEvent(string param)
	{
		adReady = true;
		AdController.chartBoostReady = true;
	}
	
	public virtual void showChartBoost()
	{
		// Does nothing unless an ad is cached.
		if (adReady)
		{
			ChartBoostAndroid.showInterstitial(location);
			// Both flags are cleared right after showing, so repeated calls do nothing until
			// didCacheInterstitialEvent fires again.
			adReady = false;
			AdController.chartBoostReady = false;
		}
	}
	
	public virtual void setLocation(string loc)
	{
		location = loc;
	}
	
	public virtual void Main()
	{
	}
}
