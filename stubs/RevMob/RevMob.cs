// Stand-in for the RevMob ads SDK for Unity: a session that logs what the device would show; a
// full-screen ad is received and displayed, reported on a later frame to the named object as the
// SDK does (AdDidReceive, AdDisplayed), and a scheduled notification opens on the next focus.
// Only the members the game's scripts use.
using System.Collections.Generic;
using UnityEngine;

public class RevMob
{
	readonly string objectName;
	/// <summary>Whether a notification is scheduled and not yet opened.</summary>
	public bool notificationScheduled;

	RevMob(string objectName)
	{
		this.objectName = objectName;
	}

	public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName)
	{
		Debug.Log("RevMob session started for " + gameObjectName);
		return new RevMob(gameObjectName);
	}

	public bool IsDevice()
	{
		return true;
	}

	public void ShowFullscreen()
	{
		Debug.Log("RevMob shows a full-screen ad");
		Engine.Post(() =>
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null)
			{
				Debug.LogError("RevMob: no object named " + objectName);
				return;
			}
			go.SendMessage("AdDidReceive", "Fullscreen");
			go.SendMessage("AdDisplayed", "Fullscreen");
		});
	}

	public void ScheduleNotification()
	{
		Debug.Log("RevMob notification scheduled");
		notificationScheduled = true;
	}

	public void OpenNotification()
	{
		Debug.Log(notificationScheduled ? "RevMob opens the scheduled notification's ad" : "RevMob: no notification to open");
		notificationScheduled = false;
	}
}
