// Stand-in for the Prime31 Twitter plugin for Android (TwitterAndroid, TwitterAndroidManager): each
// call logs what the device would show, and the service, which accepts, answers with the plugin's
// events on a later frame. Only the members the game's scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 67 // events the accepting service never raises (failures), kept for the subscribers

public static class TwitterAndroid
{
	/// <summary>Whether the user is logged in; the login dialog logs in on a later frame.</summary>
	public static bool loggedIn;

	public static void init(string consumerKey, string consumerSecret)
	{
		Debug.Log("TwitterAndroid init");
		Engine.Post(TwitterAndroidManager.initialized);
	}

	public static bool isLoggedIn()
	{
		return loggedIn;
	}

	public static void showLoginDialog()
	{
		Debug.Log("TwitterAndroid login dialog");
		Engine.Post(() => TwitterAndroidManager.loggedIn("player"));
	}

	public static void postUpdate(string status)
	{
		Debug.Log("TwitterAndroid tweet: " + status);
		Post(status);
	}

	public static void postUpdateWithImage(string status, byte[] image)
	{
		Debug.Log("TwitterAndroid tweet with a " + image.Length + "-byte image: " + status);
		Post(status);
	}

	static void Post(string status)
	{
		bool ok = loggedIn;
		Engine.Post(() => TwitterAndroidManager.answered(ok ? null : "not logged in", status));
	}
}

public static class TwitterAndroidManager
{
	public static event Action twitterInitializedEvent;
	public static event Action<string> loginDidSucceedEvent;
	public static event Action<string> loginDidFailEvent;
	public static event Action<object> requestSucceededEvent;
	public static event Action<string> requestFailedEvent;

	internal static void initialized()
	{
		twitterInitializedEvent?.Invoke();
	}

	internal static void loggedIn(string username)
	{
		TwitterAndroid.loggedIn = true;
		loginDidSucceedEvent?.Invoke(username);
	}

	internal static void answered(string error, string status)
	{
		if (error != null) requestFailedEvent?.Invoke(error);
		else requestSucceededEvent?.Invoke(new Dictionary<string, object> { { "text", status } });
	}
}
