using UnityEngine;

/// <summary>
/// Store, fan page and feedback links, and an OK/Cancel requester whose pressed button is sent as
/// requesterFunc to the object named requesterObject.
/// </summary>
[System.Serializable]
public class GameFunctions : MonoBehaviour {
	
	[System.NonSerialized]
	public static string gameName = "Math Quiz";
	[System.NonSerialized]
	public static string iTunesID = "000000000";
	[System.NonSerialized]
	public static string androidID = "com.example.mathquiz";
	[System.NonSerialized]
	public static string requesterObject;
	[System.NonSerialized]
	public static string requesterFunc;
	
	public string developerPageUrl = "https://play.google.com/store/apps/developer?id=Example+Developer";
	public string fanPageUrl = "https://www.example.com/mathquiz";
	public string feedbackEmail = "feedback@example.com";
	
	// Only a requester shown here is answered, not another script's alert.
	private bool requesterOpen;
	
	public void OnEnable () {
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClicked;
	}
	
	public void OnDisable () {
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClicked;
	}
	
	public void showOtherGames () {
		Application.OpenURL(developerPageUrl);
	}
	
	public void rate () {
		Application.OpenURL("https://play.google.com/store/apps/details?id=" + androidID);
	}
	
	public void showFanPage () {
		Application.OpenURL(fanPageUrl);
	}
	
	public void showFeedback () {
		EtceteraAndroid.showEmailComposer(feedbackEmail, "Feedback: " + gameName, "", false);
	}
	
	public void requesterOKCancel (string info) {
		requesterOpen = true;
		EtceteraAndroid.showAlert(gameName, info, "OK", "Cancel");
	}
	
	private void alertButtonClicked (string button) {
		if (!requesterOpen) return;
		requesterOpen = false;
		GameObject.Find(requesterObject).SendMessage(requesterFunc, button);
	}
}
