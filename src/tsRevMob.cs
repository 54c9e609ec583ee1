/*
 * Starts the ad SDK with the two platform ids and forwards each ad load result to the object named
 * AdController as "ok" or "fail" through SendMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tsRevMob : MonoBehaviour
{
	public string appId_ios = string.Empty;
	public string appId_android = string.Empty;
	private Dictionary<string, string> APP_IDS = new Dictionary<string, string>();
	private RevMob revmob;
	private bool bannerCreated;
	
	public virtual void Start()
	{
		APP_IDS["IOS"] = appId_ios;
		APP_IDS["Android"] = appId_android;
		if (appId_android == string.Empty)
		{
			Debug.LogError("RevMob: var appId er ikke utfyllt!!");
		}
		// showRevMob and scheduleNotification use revmob without a null check, so they must not
		// run before Start.
		revmob = RevMob.Start(APP_IDS, "tsRevMob");
	}
	
	public virtual void showRevMob()
	{
		// Fullscreen ads are shown only on a device.
		if (revmob.IsDevice())
		{
			revmob.ShowFullscreen();
		}
	}
	
	public virtual void revMobBannerAction(string action)
	{
	}
	
	public virtual void scheduleNotification()
	{
		revmob.ScheduleNotification();
	}
	
	public virtual void OnApplicationFocus()
	{
		// Guards against focus events that arrive before Start has assigned revmob.
		if (revmob != null)
		{
			revmob.OpenNotification();
		}
	}
	
	public virtual void AdDidReceive(string adUnitType)
	{
		Debug.Log("tsRevMob: Ad did Receive");
		// Find searches by name on every call and returns null when no object named AdController
		// exists, so this line then throws.
		GameObject.Find("AdController").SendMessage("setRevMobStatus", "ok");
	}
	
	public virtual void AdDidFail(string adUnitType)
	{
		Debug.Log("tsRevMob: Ad did Fail");
		GameObject.Find("AdController").SendMessage("setRevMobStatus", "fail");
	}
	
	public virtual void AdDisplayed(string adUnitType)
	{
		Debug.Log("tsRevMob: Ad displayed");
	}
	
	public virtual void UserClickedInTheAd(string adUnitType)
	{
		Debug.Log("tsRevMob: User clicked in the Ad");
	}
	
	public virtual void UserClosedTheAd(string adUnitType)
	{
		Debug.Log("tsRevMob: User closed the Ad");
	}
	
	public virtual void Main()
	{
	}
}
