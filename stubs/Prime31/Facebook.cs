// Stand-in for the Prime31 Facebook plugin for Android (FacebookAndroid, FacebookManager) and its
// Utils.logObject: each call logs what the device would show, and the service, which accepts,
// answers with the plugin's events on a later frame. Only the members the game's scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#pragma warning disable 67 // events the accepting service never raises (failures), kept for the subscribers

public enum FacebookSessionDefaultAudience
{
	Friends
}

public static class FacebookAndroid
{
	/// <summary>Whether a session is open; a login opens it on a later frame.</summary>
	public static bool sessionOpen;
	/// <summary>Setting: when not null the next login fails with this error (used once).</summary>
	public static string loginError;
	static int posts;

	public static void init(bool printDebugOutput)
	{
		Debug.Log("FacebookAndroid init");
	}

	public static bool isSessionValid()
	{
		return sessionOpen;
	}

	public static void loginWithReadPermissions(string[] permissions)
	{
		Debug.Log("FacebookAndroid login dialog: read permissions " + string.Join(", ", permissions));
		string error = loginError;
		loginError = null;
		Engine.Post(() => FacebookManager.loginAnswered(error));
	}

	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		Debug.Log("FacebookAndroid dialog " + dialogType + ": " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
		string url = "fbconnect://success?post_id=" + ++posts;
		Engine.Post(() => FacebookManager.dialogCompleted(url));
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience)
	{
		Debug.Log("FacebookAndroid reauthorize: publish permissions " + string.Join(", ", permissions) + ", audience " + audience);
		bool open = sessionOpen;
		Engine.Post(() => FacebookManager.reauthorized(open ? null : "no open session"));
	}
}

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<string> dialogFailedEvent;
	public static event Action<object> restRequestCompletedEvent;
	public static event Action<string> restRequestFailedEvent;
	public static event Action<bool> facebookComposerCompletedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<string> reauthorizationFailedEvent;

	internal static void loginAnswered(string error)
	{
		if (error != null)
		{
			loginFailedEvent?.Invoke(error);
			return;
		}
		FacebookAndroid.sessionOpen = true;
		sessionOpenedEvent?.Invoke();
	}

	internal static void dialogCompleted(string url)
	{
		dialogCompletedWithUrlEvent?.Invoke(url);
	}

	internal static void reauthorized(string error)
	{
		if (error != null) reauthorizationFailedEvent?.Invoke(error);
		else reauthorizationSucceededEvent?.Invoke();
	}
}

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(Format(obj));
		}

		static string Format(object obj)
		{
			if (obj is IDictionary d) return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + Format(d[k]))) + "}";
			if (obj is IEnumerable e && !(obj is string)) return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
			return obj == null ? "null" : obj.ToString();
		}
	}
}
