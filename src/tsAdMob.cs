/*
 * Wraps the AdMob Android plugin for a single bottom-center 320x50 banner. Start keeps the object
 * across scene loads and initialises the plugin with the Android publisher id. OnEnable and
 * OnDisable attach and detach the receive and failure handlers, which only log. adMobBannerAction
 * takes show, hide or remove, as sent by AdController's bannerAction.
 */
using UnityEngine;

[System.Serializable]

public class tsAdMob : MonoBehaviour
{
	public string publiserId_ios = string.Empty;
	public string publiserId_android = string.Empty;

	private bool bannerCreated = false;

	public virtual void Start ()
	{
		DontDestroyOnLoad(gameObject);
		
		if ( publiserId_android == string.Empty) Debug.LogError("tsAdMob: Ingen publiserId_android satt!");
		AdMobAndroid.init(publiserId_android);
	}
	
	public virtual void OnEnable ()
	{
		// Listen to all impression-related events
		AdMobAndroidManager.failedToReceiveAdEvent += this.failedToReceiveAdEvent;
		AdMobAndroidManager.receivedAdEvent += this.receivedAdEvent;

	}
	
	
	public virtual void OnDisable ()
	{
		// Remove all event handlers
		AdMobAndroidManager.failedToReceiveAdEvent -= this.failedToReceiveAdEvent;
		AdMobAndroidManager.receivedAdEvent -= this.receivedAdEvent;
	}
	
	
	public virtual void adMobBannerAction ( string action )
	{
		// See also: http://developer.android.com/reference/com/google/ads/AdRequest.html
		if ( action == "show" )
		{
			// The banner is created on the first show. Later shows only unhide it until remove
			// destroys it and resets bannerCreated.
			if (!bannerCreated) AdMobAndroid.createBanner(AdMobAndroidAd.phone320x50, AdMobAdPlacement.BottomCenter); else  AdMobAndroid.hideBanner(false);
			bannerCreated = true;
		}
		else if ( action == "hide" )	AdMobAndroid.hideBanner(true);
		else if ( action == "remove" )
		{
			AdMobAndroid.destroyBanner();
			bannerCreated = false;
		}
	}
	
	
	// These appear for any ad-related event
	public virtual void failedToReceiveAdEvent ( string error )
	{
		Debug.Log("AdMob: Failed to load Ad, err="+error); 
	}
	
	// These appear for any ad-related event
	public virtual void  adViewFailedToReceiveAdEvent ( string error )
	{
		failedToReceiveAdEvent(error);
	}

	public virtual void  receivedAdEvent ()
	{
		Debug.Log("AdMob: Ad received!");
	}
	
	// These appear for any ad-related event	
	public virtual void  adViewDidReceiveAdEvent ()
	{
		receivedAdEvent();
	}
}
