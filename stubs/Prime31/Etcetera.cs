// Stand-in for the Prime31 Etcetera plugin for Android (EtceteraAndroid, EtceteraAndroidManager):
// alerts and composers are logged as the device would show them; an alert with two buttons waits
// until the person at the host answers it (answerAlert), then alertButtonClickedEvent follows on a
// later frame. Only the members the game's scripts use.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
	/// <summary>The buttons of the alert waiting for an answer, or null.</summary>
	public static string[] pendingAlertButtons;
	/// <summary>Setting: whether the device can send SMS.</summary>
	public static bool smsComposerAvailable = true;

	public static void showAlert(string title, string message, string button)
	{
		Debug.Log("EtceteraAndroid alert: " + title + ": " + message + " [" + button + "]");
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log("EtceteraAndroid alert: " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
		pendingAlertButtons = new[] { positiveButton, negativeButton };
	}

	/// <summary>Presses a button of the pending alert (the text as typed, any case).</summary>
	public static void answerAlert(string button)
	{
		string pressed = pendingAlertButtons == null ? null : Array.Find(pendingAlertButtons, b => string.Equals(b, button?.Trim(), StringComparison.OrdinalIgnoreCase));
		if (pressed == null)
		{
			Debug.Log(pendingAlertButtons == null ? "EtceteraAndroid: no alert is waiting" : "EtceteraAndroid alert: press one of " + string.Join(", ", pendingAlertButtons));
			return;
		}
		pendingAlertButtons = null;
		Engine.Post(() => EtceteraAndroidManager.clicked(pressed));
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Debug.Log("EtceteraAndroid email composer: to=" + toAddress + ", subject=" + subject + ", body=" + text);
	}

	public static void showSMSComposer(string body)
	{
		Debug.Log("EtceteraAndroid SMS composer: body=" + body);
	}

	public static bool isSMSComposerAvailable()
	{
		return smsComposerAvailable;
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void clicked(string button)
	{
		alertButtonClickedEvent?.Invoke(button);
	}
}
