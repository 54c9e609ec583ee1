/*
 * Connects the game's share actions to the Android Facebook and Twitter plugins and keeps a
 * persistent count of successful posts. doFacebook and doTwitter store the text in socialMessage,
 * then either post at once or start a login. The login and re-authorization handlers finish the
 * post later from that stored text. OnEnable subscribes every handler and OnDisable removes each
 * one. Start initializes both plugins and loads the saved count, and Twitter posting stays off
 * until twitterInitializedEvent reports the plugin ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

[Serializable]
public class FacebookTS : MonoBehaviour
{
	public Texture2D composerPic;
	/// <summary>
	/// When true, doFacebook hands off to useFacebookComposer instead of the session and dialog
	/// path.
	/// </summary>
	private bool canUserUseFacebookComposer;
	private string appLaunchUrl = string.Empty;
	/// <summary>
	/// Counts login failures reported as "Unknown Error" and is only ever incremented, so one
	/// component allows at most one automatic retry.
	/// </summary>
	private int loginRetry;
	/// <summary>
	/// Set when doFacebook had to start a login first; facebookLogin checks it to finish the post
	/// once the session opens.
	/// </summary>
	private bool doFBFeedOnLogin;
	public bool postTwitterImage;
	public string twitterConsumerKey = string.Empty;
	public string twitterConsumerSecret = string.Empty;
	private bool canUseTweetSheet;
	/// <summary>
	/// Set only by twitterInitializedEvent; until then doTwitter stores the message but does
	/// nothing else.
	/// </summary>
	private bool twitterAndroidReady;
	/// <summary>
	/// Pending text shared by both networks and read later by the async handlers, so a new
	/// doFacebook or doTwitter call replaces any message still waiting for a login.
	/// </summary>
	private string socialMessage = string.Empty;
	[NonSerialized]
	public static int socialPostCount;
	private string pathToImage;
	
	public virtual void Awake()
	{
		// Empty keys are only logged, and Start still passes them to TwitterAndroid.init.
		if (twitterConsumerKey == string.Empty)
		{
			Debug.LogError("twitterConsumerKey is NOT present");
		}
		if (twitterConsumerSecret == string.Empty)
		{
			Debug.LogError("twitterConsumerSecret is NOT present");
		}
		pathToImage = Application.persistentDataPath + "/fbicon.png";
	}
	
	public virtual void Start()
	{
		FacebookAndroid.init(true);
		TwitterAndroid.init(twitterConsumerKey, twitterConsumerSecret);
		// On first run the key is written as 0 and the static field keeps its default of 0; later
		// runs load the saved total.
		if (!PlayerPrefs.HasKey("socialPostCount"))
		{
			PlayerPrefs.SetInt("socialPostCount", 0);
		}
		else
		{
			socialPostCount = PlayerPrefs.GetInt("socialPostCount");
		}
	}
	
	public virtual void OnEnable()
	{
		// Paired with the removals in OnDisable, so a disabled or destroyed component stops
		// receiving the plugins' static events.
		FacebookManager.sessionOpenedEvent += facebookLogin;
		FacebookManager.loginFailedEvent += facebookLoginFailedHandler;
		FacebookManager.dialogCompletedWithUrlEvent += facebookDialogCompleted;
		FacebookManager.dialogFailedEvent += facebookDialogFailed;
		FacebookManager.restRequestCompletedEvent += facebookRestRequestCompleted;
		FacebookManager.restRequestFailedEvent += facebookRestRequestFailed;
		FacebookManager.facebookComposerCompletedEvent += facebookComposerCompleted;
		FacebookManager.reauthorizationSucceededEvent += facebookReauthorizationSucceeded;
		FacebookManager.reauthorizationFailedEvent += facebookReauthorizationFailed;
		TwitterAndroidManager.loginDidSucceedEvent += loginDidSucceedEvent;
		TwitterAndroidManager.loginDidFailEvent += loginDidFailEvent;
		TwitterAndroidManager.requestSucceededEvent += requestSucceededEvent;
		TwitterAndroidManager.requestFailedEvent += requestFailedEvent;
		TwitterAndroidManager.twitterInitializedEvent += twitterInitializedEvent;
	}
	
	public virtual void OnDisable()
	{
		FacebookManager.sessionOpenedEvent -= facebookLogin;
		FacebookManager.loginFailedEvent -= facebookLoginFailedHandler;
		FacebookManager.dialogCompletedWithUrlEvent -= facebookDialogCompleted;
		FacebookManager.dialogFailedEvent -= facebookDialogFailed;
		FacebookManager.restRequestCompletedEvent -= facebookRestRequestCompleted;
		FacebookManager.restRequestFailedEvent -= facebookRestRequestFailed;
		FacebookManager.facebookComposerCompletedEvent -= facebookComposerCompleted;
		FacebookManager.reauthorizationSucceededEvent -= facebookReauthorizationSucceeded;
		FacebookManager.reauthorizationFailedEvent -= facebookReauthorizationFailed;
		TwitterAndroidManager.loginDidSucceedEvent -= loginDidSucceedEvent;
		TwitterAndroidManager.loginDidFailEvent -= loginDidFailEvent;
		TwitterAndroidManager.requestSucceededEvent -= requestSucceededEvent;
		TwitterAndroidManager.requestFailedEvent -= requestFailedEvent;
		TwitterAndroidManager.twitterInitializedEvent -= twitterInitializedEvent;
	}
	
	public virtual void completionHandler(string error, object result)
	{
		if (error != null)
		{
			Debug.LogError(error);
		}
		else
		{
			Utils.logObject(result);
		}
	}
	
	/// <summary>
	/// Save writes the new total to disk immediately instead of waiting for the application to
	/// quit. The alert's title is the network name that was passed in.
	/// </summary>
	public virtual void addSocialPostCount(string social)
	{
		socialPostCount++;
		PlayerPrefs.SetInt("socialPostCount", socialPostCount);
		PlayerPrefs.Save();
		string msg = "You have successfully posted to " + social + ".";
		EtceteraAndroid.showAlert(social, msg, "OK");
	}
	
	/// <summary>
	/// Does nothing in this class, so the success and failure event names passed to it are dropped.
	/// </summary>
	public virtual void trackEvent(string @event)
	{
	}
	
	public virtual void useFacebookComposer()
	{
	}
	
	/// <summary>
	/// Uses the composer when it is allowed. Otherwise it posts through the feed dialog if the
	/// session is valid, or logs in and defers the post to facebookLogin.
	/// </summary>
	public virtual void doFacebook(string msg)
	{
		socialMessage = msg;
		if (canUserUseFacebookComposer)
		{
			useFacebookComposer();
		}
		else
		{
			if (FacebookAndroid.isSessionValid())
			{
				fbPostMessage();
			}
			else
			{
				Debug.Log("Session NOT valid !");
				doFBFeedOnLogin = true;
				doFacebookLogin();
			}
		}
	}
	
	public virtual void doFacebookLogin()
	{
		// Only a read permission is requested here, because the post itself goes through the feed
		// dialog.
		FacebookAndroid.loginWithReadPermissions(new string[] { "friends_online_presence" });
	}
	
	/// <summary>
	/// The description carries socialMessage, and the dialog's outcome comes back through
	/// facebookDialogCompleted or facebookDialogFailed.
	/// </summary>
	public virtual void fbPostMessage()
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("link", "http://pinwheelstudio.example");
		parameters.Add("picture", "http://pinwheelstudio.example/fb/" + GameFunctions.iTunesID + ".jpg");
		parameters.Add("name", GameFunctions.gameName);
		parameters.Add("caption", "by PinwheelStudio.example");
		parameters.Add("description", socialMessage);
		FacebookAndroid.showDialog("stream.publish", parameters);
	}
	
	public virtual void reAuthFB()
	{
		// Requests publish permission; on success, facebookReauthorizationSucceeded posts the
		// stored message.
		FacebookAndroid.reauthorizeWithPublishPermissions(new string[] { "publish_actions" }, FacebookSessionDefaultAudience.Friends);
	}
	
	/// <summary>
	/// A user who is logged out gets the login dialog, and loginDidSucceedEvent then posts the
	/// stored message.
	/// </summary>
	public virtual void doTwitter(string msg)
	{
		socialMessage = msg;
		if (twitterAndroidReady)
		{
			if (!TwitterAndroid.isLoggedIn())
			{
				TwitterAndroid.showLoginDialog();
			}
			else
			{
				twitterPostMessage();
			}
		}
	}
	
	public virtual void twitterPostMessage()
	{
		// The image is attached only when a picture is assigned and the flag is on. EncodeToPNG
		// needs a readable texture.
		if (composerPic != null && postTwitterImage)
		{
			byte[] bytes = composerPic.EncodeToPNG();
			TwitterAndroid.postUpdateWithImage(socialMessage, bytes);
		}
		else
		{
			TwitterAndroid.postUpdate(socialMessage);
		}
	}
	
	public virtual void facebookLogin()
	{
		Debug.Log("Successfully logged in to Facebook");
		// Cleared on use, so a later session opening does not post the old message again.
		if (doFBFeedOnLogin)
		{
			doFBFeedOnLogin = false;
			fbPostMessage();
		}
	}
	
	public virtual void facebookLoginFailedHandler(string error)
	{
		// facebookLoginFailed waits before retrying, so it runs as a coroutine because an event
		// handler cannot yield.
		StartCoroutine(facebookLoginFailed(error));
	}
	
	public virtual IEnumerator facebookLoginFailed(string error)
	{
		Debug.Log("Facebook login failed: " + error);
		// Only this error is retried. On the first failure loginRetry becomes 1, which is less
		// than 2, so login runs again after 1 s. A second failure makes it 2 and stops.
		if (error == "Unknown Error")
		{
			loginRetry++;
			if (loginRetry < 2)
			{
				yield return new WaitForSeconds(1f);
				doFacebookLogin();
			}
		}
	}
	
	public virtual void facebookDialogCompleted(string url)
	{
		Debug.Log("facebookDialogCompleted: " + url);
		// Any completed dialog counts as a post, whatever URL is returned.
		addSocialPostCount("Facebook");
		trackEvent("FB_PostSuccess");
	}
	
	public virtual void facebookDialogFailed(string error)
	{
		Debug.Log("facebookDialogFailed: " + error);
		trackEvent("FB_PostFail");
	}
	
	public virtual void facebookRestRequestCompleted(object succeedObject)
	{
		Debug.Log("facebookRestRequestCompleted did succeed: " + succeedObject);
	}
	
	public virtual void facebookRestRequestFailed(string action)
	{
		Debug.Log("facebookRestRequestFailed failed: " + action);
	}
	
	public virtual void facebookComposerCompleted(bool didSucceed)
	{
		Debug.Log("facebookComposerCompleted did succeed: " + didSucceed);
		if (didSucceed)
		{
			addSocialPostCount("Facebook");
			trackEvent("FB_ComposerSuccess");
		}
		else
		{
			trackEvent("FB_ComposerFail");
		}
	}
	
	public virtual void facebookReauthorizationSucceeded()
	{
		Debug.Log("facebookReauthorizationSucceeded");
		fbPostMessage();
	}
	
	public virtual void facebookReauthorizationFailed(string error)
	{
		Debug.Log("facebookReauthorizationFailed: " + error);
	}
	
	/// <summary>
	/// Completes the post that doTwitter deferred while the user was logged out.
	/// </summary>
	public virtual void loginDidSucceedEvent(string username)
	{
		Debug.Log("loginDidSucceedEvent.  username: " + username);
		twitterPostMessage();
	}
	
	public virtual void loginDidFailEvent(string error)
	{
		Debug.Log("loginDidFailEvent. error: " + error);
	}
	
	public virtual void requestSucceededEvent(object response)
	{
		Debug.Log("requestSucceededEvent");
		// Each successful Twitter request counts as one post.
		addSocialPostCount("Twitter");
	}
	
	public virtual void requestFailedEvent(string error)
	{
		Debug.Log("requestFailedEvent. error: " + error);
	}
	
	public virtual void twitterInitializedEvent()
	{
		Debug.Log("twitterInitializedEvent");
		twitterAndroidReady = true;
	}
	
	public virtual void Main()
	{
	}
}
