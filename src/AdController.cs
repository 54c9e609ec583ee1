//
// AdController.cs
//
// Manage advertising network, settings loaded from text file on server.
// 
// chartBoost
// revMob
//
// usage  : show ad from: <ObjName>.SendMessage("showAd")
//
using UnityEngine;
using UnityScript.Lang;
using System.Collections;

/// <summary>
/// Drives interstitial and banner ads from a text config. Start fixes the config (built-in, cached
/// in PlayerPrefs, or fetched from the server) and parses it into per-placement settings. Game code
/// then calls showAd, or one of its wrappers, with a placement name. showAd counts calls against
/// that placement's interval, copies its network list into adNetwork and calls openAd. openAd picks
/// a starting network and walks the list until isAdReady shows one. Banners are tracked through
/// displayingBanner and switched by bannerAction.
/// </summary>
[System.Serializable]

public class AdController : MonoBehaviour
{
	/// <summary>
	/// Built-in default config. Sections are KEY:value separated by "||". A placement value is one
	/// digit, the show-after interval (0 means off), then comma-separated entries of a five-letter
	/// network code plus a one-digit weight. For example MAINM:1CHART1,RVMOB2 means every main
	/// menu, with networks CHART (weight 1) and RVMOB (weight 2).
	/// </summary>
	private string configText = "_||MYVER:1.0||PROMO:0||SPLIT:0||OPGAM:0||MAINM:1CHART1,RVMOB2||BETLV:0||INGAM:0||GAMOV:2CHART1||";
	/// <summary>
	/// Overwritten in Start with the MYVER value parsed from the built-in configText. It is then
	/// sent to the server as the ver query parameter.
	/// </summary>
	public float myVersion = 1.0f;
	public string configFileUrl = "http://adconfig.example/progs/adcontroller/";
	private string promoTextureUrl = "http://adconfig.example/progs/adcontroller/";
	public string gameName = string.Empty;
	public bool masterEnable = true; // true: Enable AdController functions, false: Disable AdController functions
	public bool splitTestEnable = false;
	public int splitTestType = 0; // 0: No Split, 1: Consistent over time, new on reinstall, 2: Ad for ad
	
	private float minDelayBetweenAds = 120f; // min delay between visible ads
	/// <summary>
	/// Absolute Time.realtimeSinceStartup value before which delay-gated placements stay silent.
	/// Starting at 0 lets the first gated ad through.
	/// </summary>
	private float delayBetweenAdsTimer = 0;
	
	// ad: My own promotion
	private bool adMyPromoActive = false;
	private string adMyPromoHeader = "NEW Game from our developers";
	private string adMyPromoBody = "Just out, our latest, fun and addicting game, download NOW and check it out.";
	private string adMyPromoButtonDownload = "Download";
	private string adMyPromoButtonCancel = "No thanks";
	private int adMyPromoID = 0;
	private Texture2D adMyPromoTexture;
	
	// ad: OpenGame
	private bool adOpenGameActive = false;
	/// <summary>
	/// Filled by Start only when the placement's interval digit is non-zero. Otherwise the arrays
	/// keep their previous contents. Each of the five placements below repeats this pattern of
	/// active flag, networks, weights, interval and counter.
	/// </summary>
	public string[] adOpenGameAdNetwork;
	public int[] adOpenGameWeight;
	private int adOpenGameShowAfter = 3; // show OPGAM after this number of starts, eg intervall times
	private int adOpenGameShowCounter = 0; // counter
	
	// ad: MainMenu
	private bool adMainMenuActive = false;
	public string[] adMainMenuAdNetwork;
	public int[] adMainMenuWeight;
	private int adMainMenuShowAfter = 2; // show MAINM after this number of main menyes, eg intervall times
	private int adMainMenuShowCounter = 0; // counter
	
	// ad: BetweenLevels
	private bool adBetweenLevelsActive = false;
	public string[] adBetweenLevelsAdNetwork;
	public int[] adBetweenLevelsWeight;
	private int adBetweenLevelsShowAfter = 2; // show BETLV after this number of level up, eg intervall times
	private int adBetweenLevelsShowCounter = 0; // counter
	
	// ad: InGame
	private bool adInGameActive = false;
	public string[] adInGameAdNetwork;
	public int[] adInGameWeight;
	private int adInGameShowAfter = 1; // show INGAM after this number of sets of bricks on and off, eg intervall times
	private int adInGameShowCounter = 0; // counter
	
	// ad: GameOver
	private bool adGameOverActive = false;
	public string[] adGameOverAdNetwork;
	public int[] adGameOverWeight;
	private int adGameOverShowAfter = 1; // show GAMOV after this number of fails, eg intervall times
	private int adGameOverShowCounter = 0; // counter
	
	// ad: banner
	private string displayingBanner = string.Empty;
	private bool bannerShowStatus = false;

	// ad networks
	public string[] adNetwork;
	public int[] adWeight;
	[System.NonSerialized]
	public static bool chartBoostReady = false;
	/// <summary>
	/// Empty, "pause" or "disabled". isAdReady skips RVMOB while this is "pause" or "disabled".
	/// </summary>
	private string revMobStatus = string.Empty;
	private float revMobTimer;

	public GameObject tsChartBoost;
	public GameObject tsRevMob;
	public GameObject tsAdMob;

	/// <summary>
	/// Coroutine that settles configText and parses it. The order is: read the built-in version,
	/// reconcile with the cached copy, apply the stored master switch, try the server (which wins
	/// if valid), parse each placement, then persist split-test state. PlayerPrefs is saved once at
	/// the end, and only if something changed.
	/// </summary>
	public virtual IEnumerator Start ()
	{
		bool dirty = false;
		int good_start = 0;
		int good_end = 0;
		int ctmp = 0;
		string asNetworkConfigText;
		float cachedVersion;
		
		tsChartBoost = GameObject.Find("tsChartBoost");
		tsRevMob = GameObject.Find("tsRevMob");
		tsAdMob = GameObject.Find("tsAdMob");
		
		if ( gameName == string.Empty ) {
			Debug.LogError("AdController: gameName NOT set! Sjekk også de andre parametere.");
		}
		if ( gameName == "AdController") {
			myDebug("AdController: gameName = 'AdController'");
		}
		
		// extract version number
		good_start = configText.IndexOf("||MYVER:");
		// The version sits between "||MYVER:" (8 characters) and the next "||". For example
		// "||MYVER:1.0||" yields "1.0".
		good_end = configText.IndexOf("||", good_start+8);
		myVersion = UnityBuiltins.parseFloat( configText.Substring(good_start+8, good_end-good_start-8) );
		
		// check if there is an updated version stored in local storage (overwrite local vith new version)
		if ( PlayerPrefs.HasKey("configText")) {
			asNetworkConfigText = PlayerPrefs.GetString("configText");
			good_start = asNetworkConfigText.IndexOf("||MYVER:");
			// The check needs the marker at an index above 0. The built-in string's leading "_"
			// keeps "||MYVER:" at index 1.
			if ( good_start > 0 ) { // block exists, check version number
				good_end = asNetworkConfigText.IndexOf("||", good_start+8);
				cachedVersion = UnityBuiltins.parseFloat( asNetworkConfigText.Substring(good_start+8, good_end-good_start-8) );
				// The cache is replaced only when the built-in version is newer; an equal or newer
				// cached version is kept and used.
				if ( myVersion > cachedVersion ) { // only update if local version is old
					PlayerPrefs.SetString("configText", configText); // local store original text
					dirty = true;
					myDebug("configText: nyere versjon (default) er oppdaget, gammel lagret overskrives med ny");
				}
				else configText = asNetworkConfigText;
			}
			else {
				PlayerPrefs.SetString("configText", configText); // local store original text
				dirty = true;				
				myDebug("configText: gammel config ugyldig");
			}
		}
		
		// get Master Enable into var
		if ( PlayerPrefs.HasKey("mEnable_AdC") ) {
			if ( PlayerPrefs.GetInt("mEnable_AdC") == 1) masterEnable = true;
			if ( PlayerPrefs.GetInt("mEnable_AdC") == 2) masterEnable = false;
		}

		// start AdC
		if ( masterEnable ) {
			// get config from server
			string url = configFileUrl + gameName + ".txt";
			Debug.Log ("url=" + url);
			// The query is appended after the log line, so the logged url lacks platform and
			// version.
			url = url + "?platform=android&ver=" + myVersion;
			WWW www = new WWW(url);
			float wwwAdStartTime = Time.realtimeSinceStartup;
			float wwwAdTimeoutSec = 15; // seconds
			// Polls every 0.2 s and gives up after 15 s or on any error. After a timeout, isDone
			// is still false, which the following check treats as a failure, keeping the current
			// config.
			while ( !www.isDone ) {	
				if ( (!string.IsNullOrEmpty(www.error)) || (Time.realtimeSinceStartup-wwwAdStartTime > wwwAdTimeoutSec) ) {
					break;
				}
				yield return new WaitForSeconds(0.2f);
			}
			if ( !string.IsNullOrEmpty(www.error) || !www.isDone ) {
				myDebug("AdController www error: " + www.error);
			}
			else {
				myDebug("Server response: " + www.text);
				// A response is accepted if it merely contains "MYVER:". It then replaces both
				// configText and the cache, whatever its version.
				if ( !www.text.Contains("MYVER:") ) {
					myDebug("ERROR in loaded configText");
				}
				else {
					// store to var configText
					configText = www.text;
					// store local
					PlayerPrefs.SetString("configText", configText);
					dirty = true;
					myDebug("New ConfigText = "+configText);
				}
			}
		}

		// Parse configText
		
		// SPLIT
		good_start = configText.IndexOf("||SPLIT:");
		if ( configText.Substring(good_start+8, 1) == "0") {
			splitTestEnable = false;
		}
		else {
			splitTestEnable = true;
		}
		splitTestType = UnityBuiltins.parseInt( configText.Substring(good_start+8, 1) );
		
		// OPGAM
		good_start = configText.IndexOf("||OPGAM:");
		// Reading for each placement section: the first character is the interval, and the rest up
		// to the next "||" is the network list. For GAMOV:2CHART1 the interval is 2 and the list
		// is "CHART1".
		good_start = good_start + 8;
		if ( configText.Substring(good_start, 1) != "0" ) {
			adOpenGameActive = true;
			adOpenGameShowAfter = UnityBuiltins.parseInt( configText.Substring(good_start, 1) );
			good_start = good_start + 1;
			good_end = configText.IndexOf("||", good_start);
			string f1 = configText.Substring(good_start, good_end-good_start);
			// Every entry must be at least six characters. The first five are the network code,
			// and the sixth is parsed as a one-digit weight.
			string[] s2 = f1.Split (","[0]);
			adOpenGameAdNetwork = new string[ s2.Length ];
			adOpenGameWeight = new int[ s2.Length ];
			ctmp = 0;
			foreach (string s3 in s2) {
				adOpenGameAdNetwork[ctmp] = s3.Substring(0, 5);
				adOpenGameWeight[ctmp] = UnityBuiltins.parseInt( s3.Substring(5, 1) );
				ctmp = ctmp + 1;
			}
		}
		else {
			adOpenGameActive = false;
		}
		
		// MAINM
		good_start = configText.IndexOf("||MAINM:");
		good_start = good_start + 8;
		if ( configText.Substring(good_start, 1) != "0" ) {
			adMainMenuActive = true;
			adMainMenuShowAfter = UnityBuiltins.parseInt( configText.Substring(good_start, 1) );
			good_start = good_start + 1;
			good_end = configText.IndexOf("||", good_start);
			string f1 = configText.Substring(good_start, good_end-good_start);
			string[] s2 = f1.Split (","[0]);
			adMainMenuAdNetwork = new string[ s2.Length ];
			adMainMenuWeight = new int[ s2.Length ];
			ctmp = 0;
			foreach (string s3 in s2) {
				adMainMenuAdNetwork[ctmp] = s3.Substring(0, 5);
				adMainMenuWeight[ctmp] = UnityBuiltins.parseInt( s3.Substring(5, 1) );
				ctmp = ctmp + 1;
			}
		}
		else {
			adMainMenuActive = false;
		}
		
		// BETLV
		good_start = configText.IndexOf("||BETLV:");
		good_start = good_start + 8;
		if ( configText.Substring(good_start, 1) != "0" ) {
			adBetweenLevelsActive = true;
			adBetweenLevelsShowAfter = UnityBuiltins.parseInt( configText.Substring(good_start, 1) );
			good_start = good_start + 1;
			good_end = configText.IndexOf("||", good_start);
			string f1 = configText.Substring(good_start, good_end-good_start);
			string[] s2 = f1.Split (","[0]);
			adBetweenLevelsAdNetwork = new string[ s2.Length ];
			adBetweenLevelsWeight = new int[ s2.Length ];
			ctmp = 0;
			foreach (string s3 in s2) {
				adBetweenLevelsAdNetwork[ctmp] = s3.Substring(0, 5);
				adBetweenLevelsWeight[ctmp] = UnityBuiltins.parseInt( s3.Substring(5, 1) );
				ctmp = ctmp + 1;
			}
		}
		else {
			adBetweenLevelsActive = false;
		}
		
		// INGAM
		good_start = configText.IndexOf("||INGAM:");
		good_start = good_start + 8;
		if ( configText.Substring(good_start, 1) != "0" ) {
			adInGameActive = true;
			adInGameShowAfter = UnityBuiltins.parseInt( configText.Substring(good_start, 1) );
			good_start = good_start + 1;
			good_end = configText.IndexOf("||", good_start);
			string f1 = configText.Substring(good_start, good_end-good_start);
			string[] s2 = f1.Split (","[0]);
			adInGameAdNetwork = new string[ s2.Length ];
			adInGameWeight = new int[ s2.Length ];
			ctmp = 0;
			foreach (string s3 in s2) {
				adInGameAdNetwork[ctmp] = s3.Substring(0, 5);
				adInGameWeight[ctmp] = UnityBuiltins.parseInt( s3.Substring(5, 1) );
				ctmp = ctmp + 1;
			}
		}
		else {
			adInGameActive = false;
		}
		
		// GAMOV
		good_start = configText.IndexOf("||GAMOV:");
		good_start = good_start + 8;
		if ( configText.Substring(good_start, 1) != "0" ) {
			adGameOverActive = true;
			adGameOverShowAfter = UnityBuiltins.parseInt( configText.Substring(good_start, 1) );
			good_start = good_start + 1;
			good_end = configText.IndexOf("||", good_start);
			string f1 = configText.Substring(good_start, good_end-good_start);
			string[] s2 = f1.Split (","[0]);
			adGameOverAdNetwork = new string[ s2.Length ];
			adGameOverWeight = new int[ s2.Length ];
			ctmp = 0;
			foreach (string s3 in s2) {
				adGameOverAdNetwork[ctmp] = s3.Substring(0, 5);
				adGameOverWeight[ctmp] = UnityBuiltins.parseInt( s3.Substring(5, 1) );
				ctmp = ctmp + 1;
			}
		}
		else {
			adGameOverActive = false;
		}
		
		// if Split Test is enabled, ConfigText is updated, set split test local
		if ( splitTestEnable ) {
			if ( splitTestType == 1) {
				if ( PlayerPrefs.HasKey("splitTest")) {
					if ( PlayerPrefs.GetFloat("splitTest") == 0 ) {
						PlayerPrefs.SetFloat( "splitTest", Random.value);
						dirty = true;
					}
				}
				else {
					PlayerPrefs.SetFloat( "splitTest", Random.value);
					dirty = true;
				}
			}
		}
		else {
			if ( PlayerPrefs.HasKey("splitTest") ) {
				PlayerPrefs.SetFloat( "splitTest", 0);
				dirty = true;
			}
		}
		if ( dirty ) PlayerPrefs.Save();	
	}
	
	/// <summary>
	/// Returns true at most once per minDelayBetweenAds (120 s). A passing call also restarts the
	/// window, so calling it consumes the slot.
	/// </summary>
	public virtual bool isDelayPassed ()
	{
		int result;
		
		if (Time.realtimeSinceStartup > delayBetweenAdsTimer)
		{
			delayBetweenAdsTimer = Time.realtimeSinceStartup + minDelayBetweenAds;
			result = 1;
		}
		else result = 0;
		return result != 0;
	}
	
	/// <summary>
	/// Each active placement counts calls and fires when the counter reaches its interval. With
	/// interval 2, the first call only counts and the second resets and shows. Unknown names or
	/// inactive placements do nothing, as does everything when masterEnable is false.
	/// </summary>
	public virtual void showAd ( string adPlacement )
	{
		int x;
		
		myDebug("showAd Network="+adPlacement);
		if ( masterEnable) {
			if ( adPlacement == "OpenGame" && adOpenGameActive ) {
				adOpenGameShowCounter = adOpenGameShowCounter + 1;
				if ( adOpenGameShowCounter >= adOpenGameShowAfter ) {
					adOpenGameShowCounter = 0;
					adNetwork = new string[adOpenGameAdNetwork.Length];
					adWeight = new int[adOpenGameAdNetwork.Length];
					for ( x = 0; x < adNetwork.Length; x = x + 1 ) {
						adNetwork[x] = adOpenGameAdNetwork[x];
						adWeight[x] = adOpenGameWeight[x];
					}
					openAd();
				}
			}
			if ( adPlacement == "MainMenu" && adMainMenuActive ) {
				adMainMenuShowCounter = adMainMenuShowCounter + 1;
				// Because of short-circuit evaluation, isDelayPassed runs only once the counter is
				// due. While the delay blocks, the counter is not reset, so a later call fires as
				// soon as the window has passed. OpenGame and InGame skip the delay entirely.
				if ( ( adMainMenuShowCounter >= adMainMenuShowAfter ) && isDelayPassed() ) {
					adMainMenuShowCounter = 0;
					adNetwork = new string[adMainMenuAdNetwork.Length];
					adWeight = new int[adMainMenuAdNetwork.Length];
					for ( x = 0; x < adNetwork.Length; x = x + 1 ) {
						adNetwork[x] = adMainMenuAdNetwork[x];
						adWeight[x] = adMainMenuWeight[x];
					}
					openAd();
				}
			}
			if ( adPlacement == "BetweenLevels" && adBetweenLevelsActive ) {
				adBetweenLevelsShowCounter = adBetweenLevelsShowCounter + 1;
				if ( ( adBetweenLevelsShowCounter >= adBetweenLevelsShowAfter ) && isDelayPassed() ) {
					adBetweenLevelsShowCounter = 0;
					adNetwork = new string[adBetweenLevelsAdNetwork.Length];
					adWeight = new int[adBetweenLevelsAdNetwork.Length];
					for ( x = 0; x < adNetwork.Length; x = x + 1 ) {
						adNetwork[x] = adBetweenLevelsAdNetwork[x];
						adWeight[x] = adBetweenLevelsWeight[x];
					}
					openAd();
				}
			}
			if ( adPlacement == "InGame" && adInGameActive ) {
				adInGameShowCounter = adInGameShowCounter + 1;
				if ( adInGameShowCounter >= adInGameShowAfter ) {
					adInGameShowCounter = 0;
					adNetwork = new string[adInGameAdNetwork.Length];
					adWeight = new int[adInGameAdNetwork.Length];
					for ( x = 0; x < adNetwork.Length; x = x + 1 ) {
						adNetwork[x] = adInGameAdNetwork[x];
						adWeight[x] = adInGameWeight[x];
					}
					openAd();
				}
			}
			if ( adPlacement == "GameOver" && adGameOverActive ) {
				adGameOverShowCounter = adGameOverShowCounter + 1;
				if ( ( adGameOverShowCounter >= adGameOverShowAfter ) && isDelayPassed() ) {
					adGameOverShowCounter = 0;
					adNetwork = new string[adGameOverAdNetwork.Length];
					adWeight = new int[adGameOverAdNetwork.Length];
					for ( x = 0; x < adNetwork.Length; x = x + 1 ) {
						adNetwork[x] = adGameOverAdNetwork[x];
						adWeight[x] = adGameOverWeight[x];
					}
					openAd();
				}
			}
		}
	}
	
	/// <summary>
	/// Chooses a starting index from the split-test value; without split testing this is 0. For
	/// example, value 0.6 with two networks gives FloorToInt(1.2) = 1, so index 1 is tried first,
	/// then index 0.
	/// </summary>
	public virtual void openAd ()
	{
		int currentAdNetwork = 0;
		float tmpSplitTest = 0;
		bool shownAd = false;
		int c;
		
		if ( splitTestEnable ) {
			if ( splitTestType == 1 ) tmpSplitTest = PlayerPrefs.GetFloat( "splitTest");
			if ( splitTestType == 2 ) tmpSplitTest = Random.value;
		}
		
		currentAdNetwork = Mathf.FloorToInt( tmpSplitTest * adNetwork.Length );
		shownAd = false;
		// The index wraps to 0 past the end, so each network is offered once. After one succeeds,
		// the remaining iterations only advance the index.
		for (c = 0; c < adNetwork.Length; c += 1)
		{
			if ( !shownAd ) {
				if (isAdReady(adNetwork[currentAdNetwork])) shownAd = true;
			}
			currentAdNetwork = currentAdNetwork + 1;
			if ( currentAdNetwork > adNetwork.Length - 1 ) currentAdNetwork = 0;
		}
	}
	
	/// <summary>
	/// Checking readiness also displays the ad. A true result means that network has just been
	/// shown. Several network checks are independent, but openAd passes a single code at a time.
	/// </summary>
	public virtual bool isAdReady (object tNetwork)
	{
		bool result = false;
		
		if ( "CHART".Equals(tNetwork) && ChartBoostAndroid.hasCachedInterstitial(null) ) {
			displayChartBoostAd();
			result = true;
		}
		if ( "RVMOB".Equals(tNetwork) && revMobStatus != "disabled" && revMobStatus != "pause" ) {
			displayRevMobAd();
			result = true;
		}
		if ( "ADMOB".Equals(tNetwork) && displayingBanner == string.Empty ) { // only Show AdMob if not showing some other banner
			displayAdMobAd();
			result = true;
		}
		myDebug("tNetwork="+tNetwork+", ok="+result);
		return result;
	}

	public virtual void displayChartBoostAd ()
	{
		myDebug("showChartBoost");
		tsChartBoost.SendMessage("showChartBoost");
	}
	
	/// <summary>
	/// Sets "pause" so RVMOB is skipped until setRevMobStatus is called. It also records the start
	/// time that setRevMobStatus uses to report elapsed seconds.
	/// </summary>
	public virtual void displayRevMobAd ()
	{
		myDebug("showRevMob");
		revMobStatus = "pause";
		revMobTimer = Time.realtimeSinceStartup;
		tsRevMob.SendMessage("showRevMob");
	}
	
	/// <summary>
	/// Marks the RevMob banner as the tracked banner, then routes through bannerAction so the
	/// message goes to tsRevMob.
	/// </summary>
	public virtual void displayRevMobAdBanner ()
	{
		displayingBanner = "RVMBA";
		bannerShowStatus = true;
		myDebug("showRevMobBanner");
		revMobStatus = "pause";
		bannerAction("show");
	}
	
	public virtual void displayAdMobAd ()
	{
		displayingBanner = "ADMOB";
		bannerShowStatus = true;
		myDebug("showAdMobBanner");
		bannerAction("show");
	}
	
	/// <summary>
	/// Logs the reported status with the seconds since displayRevMobAd, then clears revMobStatus so
	/// RVMOB becomes eligible again. An "ok" status marks a tracked banner as visible.
	/// </summary>
	public virtual void setRevMobStatus ( string myStatus )
	{
		float diffTime;
		
		revMobStatus = myStatus;
		diffTime = Time.realtimeSinceStartup - revMobTimer;
		myDebug("revMobStatus=" + revMobStatus + " in " + diffTime + " s");
		revMobStatus = string.Empty;
		if (displayingBanner != string.Empty && myStatus == "ok") bannerShowStatus = true;
	}
	
	/// <summary>
	/// Messages go only to the object matching displayingBanner. With no banner tracked, only
	/// bannerShowStatus changes. Actions other than show, hide or remove are ignored.
	/// </summary>
	public virtual void bannerAction( string action )
	{
		if ( action == "hide" ) {
			bannerShowStatus = false;
			if ( displayingBanner == "RVMBA" ) tsRevMob.SendMessage("revMobBannerAction", "hide");
			if ( displayingBanner == "ADMOB") tsAdMob.SendMessage("adMobBannerAction", "hide");
		}
		else if ( action == "show" ) {
			bannerShowStatus = true;
			if ( displayingBanner == "RVMBA" ) tsRevMob.SendMessage("revMobBannerAction", "show");
			if ( displayingBanner == "ADMOB") tsAdMob.SendMessage("adMobBannerAction", "show");
		}
		else if ( action == "remove" ) {
			bannerShowStatus = false;
			if ( displayingBanner == "RVMBA" ) tsRevMob.SendMessage("revMobBannerAction", "remove");
			if ( displayingBanner == "ADMOB") tsAdMob.SendMessage("adMobBannerAction", "remove");
			// Clearing the tracked banner means later show or hide calls send nothing until a
			// display method sets one again. It also lets ADMOB pass the isAdReady check.
			displayingBanner = string.Empty;
		}
	}
	
	/// <summary>
	/// Static so it can be called without an instance. It persists the flag and does not change
	/// masterEnable in the running instance.
	/// </summary>
	public static void setMasterEnableFalse ()
	{
		// disable AdC thru config
		PlayerPrefs.SetInt("mEnable_AdC", 2);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Downloads gameName plus "_android.jpg" from promoTextureUrl with a 300 s limit, polling
	/// every 0.2 s. On error or timeout it logs and leaves adMyPromoTexture unchanged.
	/// </summary>
	public virtual IEnumerator getTexture ()
	{
		// get promotion texture
		string platform_filename_extension = string.Empty;
		
		platform_filename_extension = "_android";
		string url = promoTextureUrl + gameName + platform_filename_extension + ".jpg";
		WWW www = new WWW(url);
		float wwwAdStartTime = Time.realtimeSinceStartup;
		float wwwAdTimeoutSec = 300; // seconds
		while ( !www.isDone ) {	
			if ( (!string.IsNullOrEmpty(www.error)) || (Time.realtimeSinceStartup-wwwAdStartTime > wwwAdTimeoutSec) ) {
				break;
			}
			yield return new WaitForSeconds(0.2f);
		}
		if ( !string.IsNullOrEmpty(www.error) || !www.isDone ) {
			myDebug("AdController Texture www error: " + www.error);
			yield break;
		}
		// LoadImageIntoTexture fills an existing texture and does not create one.
		adMyPromoTexture = new Texture2D(4, 4);
		www.LoadImageIntoTexture(adMyPromoTexture);
	}

	/// <summary>
	/// One parameterless wrapper per placement, so the placement can be triggered by name, for
	/// example through SendMessage.
	/// </summary>
	public virtual void showAdOpenGame ()
	{
		showAd("OpenGame");
	}
	
	public virtual void showAdMainMenu ()
	{
		showAd("MainMenu");
	}
	
	public virtual void showAdBetweenLevels ()
	{
		showAd("BetweenLevels");
	}
	
	public virtual void showAdInGame ()
	{
		showAd("InGame");
	}
	
	public virtual void showAdGameOver ()
	{
		showAd("GameOver");
	}
	
	/// <summary>
	/// Parameterless banner controls that forward to bannerAction.
	/// </summary>
	public virtual void guiShowBanner ()
	{
		bannerAction("show");
	}
	
	public virtual void guiHideBanner ()
	{
		bannerAction("hide");
	}
	
	public virtual void guiRemoveBanner ()
	{
		bannerAction("remove");
	}
	
	public virtual void guiQuitApp ()
	{
		Application.Quit();
	}
	
	/// <summary>
	/// Always logs. When gameName is "AdController", it also appends the text to the UILabel on the
	/// object named LabelDebug.
	/// </summary>
	public virtual void myDebug ( string txt )
	{
		Debug.Log(txt);
		if ( gameName == "AdController" ) {
			GameObject gDebug = GameObject.Find("LabelDebug");
			UILabel label = gDebug.GetComponent("UILabel") as UILabel;
			label.text += txt + "\n";
		}
	}
}
