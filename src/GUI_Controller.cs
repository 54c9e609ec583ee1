/*
 * Drives a menu UI built from named scene objects. Panels are shown by moving their local y to 0
 * and hidden by moving it to -2000, not by enabling or disabling them. Button handlers play a
 * sound, update static state on MathGame and call setMenu, which parks the current panel,
 * remembers it as previousMenu and brings up the target. Settings are read from PlayerPrefs in
 * Start and written back in settings_Apply. Escape goes through exitButtonAction when a screen has
 * set one, otherwise through the back handler of the active panel. Popups can name an object and
 * method that requester_OK calls by SendMessage after its closing tween.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class GUI_Controller : MonoBehaviour {
	
	/// <summary>
	/// Start replaces whatever was assigned here with the object named "AdController"; it receives
	/// "showAd" messages naming the screen being left.
	/// </summary>
	public GameObject adController;
	
	/// <summary>
	/// setMenu keeps activeMenu and activeMenuString in step; Update compares the string to choose
	/// a back handler for Escape.
	/// </summary>
	private GameObject activeMenu;
	private string activeMenuString;
	/// <summary>
	/// One-step history: goPreviousMenu consumes it and sets it to null.
	/// </summary>
	private GameObject previousMenu;
	
	/// <summary>
	/// Empty means no exit action is pending. The values "Close", "closeSocial" and
	/// "closeSocialAndOnlinePlay" are set by the screens that show the exit button and read by
	/// exitButton.
	/// </summary>
	private string exitButtonAction=String.Empty;
	
	/// <summary>
	/// Name of the method and of the scene object that requester_OK sends a message to after the OK
	/// popup closes; both are cleared after use.
	/// </summary>
	[System.NonSerialized]
	public static string requesterFunc;
	[System.NonSerialized]
	public static string requesterObject;
	
	/// <summary>
	/// Set in Awake to 1, 1.125 or 1.25 to match the chosen UI height.
	/// </summary>
	[System.NonSerialized]
	public static float yScale=1F;
	
	private float musicVol=0.5F;
	private float sfxVol=1F;
	
	/// <summary>
	/// Mirrors the "checkBox" pref, where 1 is true and 0 is false.
	/// </summary>
	private bool checkBox=true;
	
	private bool ios;
	
	private string socialMessage;
	private string socialMessageFB;
	
	/// <summary>
	/// Awake runs before Start, so the UI root gets its height before any panel is positioned.
	/// </summary>
	public void Awake () {
		int newHeight = 960;
		// The ratio is computed in integer arithmetic before it is stored. Example: 800x480 gives
		// 80000/480 = 166, which is over 160 and not over 170, so the height is 1080 and yScale is
		// 1.125. 960x640 gives 150, which keeps 960 and a yScale of 1.
		float proportions = Screen.height * 100 / Screen.width;
		if (proportions > 160) {
			newHeight = 1080;
			yScale = 1.125F;
		}
		// Checked after the 160 test so the taller screen's values overwrite the earlier ones.
		if (proportions > 170) {
			newHeight = 1200;
			yScale = 1.25F;
		}
		setFixedHeight(newHeight);
	}

	// Use this for initialization
	public void Start () {
		// Clears requesterFunc so requester_OK makes no call until a caller sets one.
		initVars ();
		// The main menu becomes the first active panel by moving it directly rather than through
		// setMenu, so previousMenu stays null.
		activeMenu = GameObject.Find("Panel-MainMenu");
		adController = GameObject.Find("AdController");
		int newY=0;
		Vector3 myVector = activeMenu.transform.localPosition;
		myVector.y = newY;
		activeMenu.transform.localPosition = myVector;
		
		// All rating elements start parked; MainMenu_Scores then brings up only the ones for the
		// current rankings.
		hideHighScoreRatingElements();
		
		if(PlayerPrefs.HasKey("musicVol")) musicVol = PlayerPrefs.GetFloat("musicVol");
		else musicVol = 0.5F;
		
		if(PlayerPrefs.HasKey("sfxVol")) sfxVol = PlayerPrefs.GetFloat("sfxVol");
		else sfxVol = 1F;
		
		// On the first run the key is written as 1, so help starts on and the key exists on later
		// runs.
		if(PlayerPrefs.HasKey("checkBox")) {
			if(PlayerPrefs.GetInt("checkBox") == 0) checkBox = false;
			else checkBox = true;
		}
		else {
			PlayerPrefs.SetInt("checkBox", 1);
			PlayerPrefs.Save();
		}
		
		// The sliders are loaded from the stored values so that they show what is actually
		// applied.
		setSlider("Slider-Music", musicVol);
		setSlider("Slider-Sfx", sfxVol);
		
		AudioController.SetCategoryVolume ("SFX", sfxVol);
		AudioController.SetCategoryVolume ("Music", musicVol);
		
		// Ties NGUI's own UI sound volume to the effects setting.
		NGUITools.soundVolume=sfxVol;
		
		setCheckBox("Panel-Settings/Checkbox", checkBox);
		
	}
	
	public void Update () {
		// Checks exitButtonAction first, so an open exit-button screen closes before any panel's
		// back handler runs; other panels ignore Escape.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if(exitButtonAction != String.Empty) exitButton();
			else if(activeMenuString == "Panel-PlayMode") playMode_Back();
			else if(activeMenuString == "Panel-PlayerNames") setPlayerNames_Back();
			else if(activeMenuString == "Panel-SelectCategory") setCategory_Back();
		}
	}
	
	public void initVars () {
		requesterFunc = String.Empty;
	}
	
	/// <summary>
	/// Resets the game view: stops the clock, hides the game controls and clears the question
	/// label. It leaves online play only in mode 3 while still connected.
	/// </summary>
	public void setMainMenu() {
		AudioController.Play("Button");
		showHideItem("Panel-Clock", false);
		stopClock();
		setMenu("Panel-MainMenu");
		showHideItem("Panel-Game", false);
		showHideItem("Button-ExitGame", false);
		setLabelText("Panel-Game/Offset-Game/Question/MathLabel", String.Empty);
		showHideItem("Button-OK-Offset", false);
		if(MathGame.playMode==3 && MathGame.myOnlineGameStatus!="disconnected") exitFromOnlinePlay();
		
		adController.SendMessage("showAd", "MainMenu");
	}
	
	public void stopClock () {
		Stopwatch.startClock = false;
		if(AudioController.IsPlaying("ClockTicking")) AudioController.Stop ("ClockTicking");
	}
	
	public void exitFromOnlinePlay () {
		// Disconnects only when connected, then lets MathGame do its own cleanup.
		if(PhotonNetwork.connected) PhotonNetwork.Disconnect();
		
		GameObject.Find("MathGame").SendMessage("exitFromOnlinePlay");
	}
	
	/// <summary>
	/// Lays out the player-name screen for MathGame.players.
	/// </summary>
	public void changePlayerNum () {
		if(MathGame.players<4) showHideItem("Input-Player4", false);
		else showHideItem("Input-Player4", true);
		
		if(MathGame.players<3) showHideItem("Input-Player3", false);
		else showHideItem("Input-Player3", true);
		
		// At a limit, only the matching button is hidden and the other keeps its previous state;
		// between the limits both are shown.
		if(MathGame.players==MathGame.maxPlayers) showHideItem("AddPlayer-Offset", false);
		else if(MathGame.players==2) showHideItem("DelPlayer-Offset", false);
		else {
			showHideItem("AddPlayer-Offset", true);
			showHideItem("DelPlayer-Offset", true);
		}
		
		// Moves the add/delete row under the last visible input: 2 players gives y 100, 3 gives 0
		// and 4 gives -100.
		int newY=300-MathGame.players*100;
		Vector3 myVector = GameObject.Find("AddDeleteOffset").transform.localPosition;
		myVector.y = newY;
		GameObject.Find("AddDeleteOffset").transform.localPosition = myVector;
		
		// The count is saved on every change.
		PlayerPrefs.SetInt("Players", MathGame.players);
		PlayerPrefs.Save();
	}
	
	public void showChallengeFriends () {
		easeUpBottom("Panel-ChallengeFriends");
	}
	
	/// <summary>
	/// Builds both share texts from the current "myTotalScore", so each send method calls this
	/// first. socialMessage has several lines for email and SMS; socialMessageFB is one line for
	/// the FacebookTS object.
	/// </summary>
	public void makeSocialMessage () {
		socialMessage="I am playing '"+GameFunctions.gameName+"'\n";
		socialMessage+="Are you smarter than me?"+"\n";
		socialMessage+="Try to beat my score"+": "+PlayerPrefs.GetInt("myTotalScore")+"\n\n";
		socialMessage+="Download for iPhone/iPad:\n"+"http://itunes.apple.com/app/consume-mobile-isp-packages/id"+GameFunctions.iTunesID+"?mt=8"+"\n";
		socialMessage+="Download for Android phones/tablets:\n"+"https://play.google.com/store/apps/details?id=" + GameFunctions.androidID;
		
		socialMessageFB = "Are you smarter than me? I Challenge you in 'Math Challenge'! Download here: "+"http://mathapp.example"+" ,";
		socialMessageFB += "My score"+": "+PlayerPrefs.GetInt("myTotalScore") + " Beat me if you can!?";
	}
	
	/// <summary>
	/// Saves the help flag as off and updates the settings checkbox so the panel shows the same
	/// state.
	/// </summary>
	public void turnOffHelp () {
		checkBox = false;
		PlayerPrefs.SetInt("checkBox", 0);
		PlayerPrefs.Save();
		setCheckBox("Panel-Settings/Checkbox", checkBox);
	}
	
	public void MainMenu_Play () {
		AudioController.Play ("Button"); 
		setMenu("Panel-PlayMode");
	}
	
	public void MainMenu_Settings () {
		AudioController.Play ("Button"); 
		setMenu("Panel-Settings");
	}
	
	/// <summary>
	/// myRankings indices 0 to 3 map to Plus, Minus, Multiply and Divide.
	/// </summary>
	public void MainMenu_Scores () {
		AudioController.Play ("Button"); 
		showHighScoreRatings("Plus", MathGame.myRankings[0]);
		showHighScoreRatings("Minus", MathGame.myRankings[1]);
		showHighScoreRatings("Multiply", MathGame.myRankings[2]);
		showHighScoreRatings("Divide", MathGame.myRankings[3]);
		setMenu("Panel-HighScores");
		setLabelText("Label-myTotalScore", ""+PlayerPrefs.GetInt("myTotalScore"));
		
		showHideItem("Button-Exit-Offset", true);
		// "Close" has no branch of its own in exitButton; it takes only the common return to the
		// main menu.
		exitButtonAction="Close";
		// The challenge panel slides up only when there is a score above zero to share.
		if(PlayerPrefs.GetInt("myTotalScore")>0) easeUpBottom("Panel-ChallengeFriends");
		
		showHideItem("Panel-HighScores/Offset-GameCenter", false);
		
		// A negative onlineWins leaves the online rating row untouched.
		if(MathGame.onlineWins>=0) {
			showHideItem("Panel-HighScores/OnlineRating", true);
			setLabelText("Panel-HighScores/OnlineRating/Label", "ONLINE  WINS: "+MathGame.onlineWins);
		}
	}
	
	public void MainMenu_More () {
		AudioController.Play ("Button"); 
		GameObject.Find("GameFunctions").SendMessage("showOtherGames");
	}
	
	public void MainMenu_Info () {
		AudioController.Play ("Button"); 
		setMenu("Panel-Info");
		showHideItem("Button-Exit-Offset", true);
		exitButtonAction="Close";
	}
	
	public void MainMenu_Exit () {
		AudioController.Play ("Button"); 
		Application.Quit();
	}
	
	/// <summary>
	/// playMode values used here: 1 for practice, 2 for local multiplayer and 3 for online play.
	/// </summary>
	public void playMode_Practice () {
		AudioController.Play ("Button");
		MathGame.playMode=1;
		setMenu("Panel-SelectCategory");
	}
	
	public void playMode_Online () {
		AudioController.Play ("Button"); 
		// MathGame decides whether online play can start; no menu change happens here.
		GameObject.Find("MathGame").SendMessage("canPlayOnline");
	}
	
	public void playMode_Local () {
		AudioController.Play ("Button"); 
		MathGame.playMode=2;
		MathGame.inputScreenActive=true;
		setMenu("Panel-PlayerNames");
		
		// Runs after setMenu so the inputs and buttons match the saved player count.
		changePlayerNum();
	}
	
	public void playMode_Back () {
		AudioController.Play ("Button2");
		setMenu("Panel-MainMenu");
	}
	
	/// <summary>
	/// Volumes change only here, not while a slider is dragged, so Cancel can restore the last
	/// applied values kept in the fields.
	/// </summary>
	public void settings_Apply () {
		AudioController.Play ("Button"); 
		musicVol = readSlider("Slider-Music");
		sfxVol = readSlider("Slider-Sfx");
		
		AudioController.SetCategoryVolume ("SFX", sfxVol);
		AudioController.SetCategoryVolume ("Music", musicVol);
		
		NGUITools.soundVolume=sfxVol;
		
		checkBox = readCheckBox("Panel-Settings/Checkbox");
		
		PlayerPrefs.SetFloat("musicVol", musicVol);
		PlayerPrefs.SetFloat("sfxVol", sfxVol);
		if(checkBox==true) PlayerPrefs.SetInt("checkBox", 1);
		else PlayerPrefs.SetInt("checkBox", 0);
		PlayerPrefs.Save();
		
		// Returns to the panel that opened settings.
		goPreviousMenu();
	}
	
	/// <summary>
	/// Puts the controls back to the last applied values and saves nothing.
	/// </summary>
	public void settings_Cancel () {
		AudioController.Play ("Button2"); 
		setSlider("Slider-Music", musicVol);
		setSlider("Slider-Sfx", sfxVol);
		setCheckBox("Panel-Settings/Checkbox", checkBox);
		goPreviousMenu();
	}
	
	public void settings_SFX_OnSliderChange () {
		
	}
	
	public void settings_Music_OnSliderChange () {
		
	}
	
	public void settings_Checkbox1_Change () {
		
	}
	
	public void setCategory_Plus () {
		setCategory("plus");
	}
	
	public void setCategory_Minus () {
		setCategory("minus");
	}
	
	public void setCategory_Multiply () {
		setCategory("multiply");
	}
	
	public void setCategory_Divide () {
		setCategory("divide");
	}
	
	/// <summary>
	/// Local mode reached this panel from player names; the other modes came from the play-mode
	/// panel.
	/// </summary>
	public void setCategory_Back () {
		AudioController.Play ("Button2"); 
		if(MathGame.playMode == 2) setMenu("Panel-PlayerNames");
		else setMenu("Panel-PlayMode");
	}
	
	public void setCategory (String cat) {
		AudioController.Play ("Button"); 
		GameObject.Find("MathGame").SendMessage("setCategory", cat);
		// Only practice mode opens the game screen here.
		if(MathGame.playMode==1) showGameScreen();
	}
	
	public void showGameScreen () {
		setMenu("Panel-Game");
		// The clock panel pops in with a stretch tween.
		tweenItem("Panel-Clock");
	}
	
	public void setPlayerNames_Back () {
		AudioController.Play ("Button2");
		setMenu("Panel-PlayMode");
	}
	
	public void setPlayerNames_OK () {
		AudioController.Play ("Button"); 
		GameObject.Find("MathGame").SendMessage("setPlayerNames");
		setMenu("Panel-SelectCategory");
	}
	
	public void addPlayer_button () {
		AudioController.Play ("Button");
		// No bounds check here; changePlayerNum hides this button at maxPlayers and the delete
		// button at 2.
		MathGame.players++;
		changePlayerNum();
	}
	
	public void delPlayer_button () {
		AudioController.Play ("Button");
		MathGame.players--;
		changePlayerNum();
	}
	
	public void social_email () {
		makeSocialMessage();
		// Opens the composer with no recipient and the quoted game name as subject, then closes
		// the social panels at once.
		EtceteraAndroid.showEmailComposer("", "'"+GameFunctions.gameName+"'", socialMessage, false);
		exit_social();
	}
	
	public void social_sms () {
		makeSocialMessage();
		EtceteraAndroid.showSMSComposer(socialMessage);
		exit_social();
	}
	
	public void social_facebook () {
		makeSocialMessage();
		GameObject.Find("FacebookTS").SendMessage("doFacebook", socialMessageFB);
		exit_social();
	}
	
	public void social_gamecenter () {
		// Sends the current total score to the GameCenter object.
		GameObject.Find("GameCenter").SendMessage("scoreChallenge", PlayerPrefs.GetInt("myTotalScore"));
		exit_social();
	}
	
	public void showAvailableOptions () {
		// The SMS button is hidden when no composer is available. The GC button is hidden on every
		// call.
		if(!EtceteraAndroid.isSMSComposerAvailable()) showHideItem("ChallengeFriends-Offset/Botton-Offset/Button-SMS", false);
		showHideItem("ChallengeFriends-Offset/Botton-Offset/Button-GC", false);
	}
	
	public void exit_social () {
		showHideItem("Panel-Social", false);
		showHideItem("Panel-ChallengeFriends", false);
	}
	
	public void challengeFriends () {
		AudioController.Play ("Button");
		// Swaps the challenge panel for the social-options panel and arms Escape and the exit
		// button to close it.
		if(!ios) {
			showAvailableOptions();
			easeUpBottom("Panel-Social");
			showHideItem("Panel-ChallengeFriends", false);
			exitButtonAction="closeSocial";
		}
	}
	
	/// <summary>
	/// Used while waiting for an opponent, so closing this panel through the exit path also leaves
	/// online play.
	/// </summary>
	public void challengeFriendsWhileConnectingToPlayer () {
		showAvailableOptions();
		easeUpBottom("Panel-Social");
		showHideItem("Button-Exit-Offset", true);
		exitButtonAction="closeSocialAndOnlinePlay";
		setLabelText("Panel-FlashMessage/Label-TextUnder", "There seem to be nobody available right now,\ninvite your friends to join!");
	}
	
	public void exitButton () {
		AudioController.Play ("ExitButton"); 
		// Both social actions close the social panels; the online variant also clears the flash
		// message and disconnects.
		if(exitButtonAction == "closeSocial" || exitButtonAction == "closeSocialAndOnlinePlay") exit_social(); 
		if(exitButtonAction == "closeSocialAndOnlinePlay") {
			showHideItem("Panel-BGBlack", false);
			showHideItem("Panel-FlashMessage", false);
			GameObject.Find("Label-FlashMessage").SendMessage("setEnable", false);
			setLabelText("Panel-FlashMessage/Label-TextUnder", String.Empty);
			exitFromOnlinePlay();
		}
		// Every action ends the same way: ratings parked, main menu shown, exit button hidden and
		// the action cleared.
		hideHighScoreRatingElements();
		setMenu("Panel-MainMenu");
		showHideItem("Panel-ChallengeFriends", false);
		showHideItem("Button-Exit-Offset", false);
		exitButtonAction = String.Empty;
	}
	
	/// <summary>
	/// A coroutine, so it must be started with StartCoroutine. All four winner slots are parked at
	/// x 1000, then the first `players` slots slide to x 0, one every 0.2 s; with 3 players,
	/// Winner4 stays parked.
	/// </summary>
	public IEnumerator setResultScreen (int players) {
		AudioController.Play ("Button");
		
		setMenu("Panel-MultiplayResults");
		
		int i;
		GameObject myObj;
		
		for(i=1; i<5; i++) {
			myObj = GameObject.Find("Panel-MultiplayResults/Winner"+i);
			int newX=1000;
			Vector3 myVector = myObj.transform.localPosition;
			myVector.x = newX;
			myObj.transform.localPosition = myVector;
		}
		
		for(i=1; i<(players+1); i++) {
			myObj = GameObject.Find("Panel-MultiplayResults/Winner"+i);
			iTween.MoveTo (myObj, iTween.Hash("x", 0, "time", 0.7f, "easetype", "easeOutQuad"));
			yield return new WaitForSeconds (0.2f);
		}
	}
	
	/// <summary>
	/// After results, online play is left, MathGame gets "doFeedback" and the game-over ad is
	/// requested.
	/// </summary>
	public void exitMultiplayResults () {
		AudioController.Play ("ExitButton");
		showHideItem("Panel-Clock", false);
		setMenu("Panel-PlayMode");
		if(MathGame.playMode==3) exitFromOnlinePlay();
		GameObject.Find("MathGame").SendMessage("doFeedback");
		adController.SendMessage("showAd", "GameOver");
	}
	
	public void gameCenter () {
	}
	
	/// <summary>
	/// Unlike showRequesterOK, this shows no dark background and plays no scale tween.
	/// </summary>
	public void showRequesterOkCancel(String info) {
		AudioController.Play ("Popup");
		setLabelText("Panel-RequesterOKCancel/Label", info);
		showHideItem("Panel-RequesterOKCancel", true);
	}
	
	public void showRequesterOK(String info) {
		AudioController.Play ("Popup");
		setLabelText("Panel-RequesterOK/Label", info);
		showHideItem("Panel-RequesterOK", true);
		showHideItem("Panel-BGBlack", true);
		
		GameObject myObj = GameObject.Find("Panel-RequesterOK");
		// Starts at 0.1 scale and bounces to full size over 0.8 s.
		myObj.transform.localScale = new Vector3(0.1F, 0.1F, 0.1F);
		iTween.ScaleTo (myObj, iTween.Hash("scale", Vector3.one, "time", 0.8f, "easetype", "easeOutElastic"));
	}
	
	public void timeoutRequester(String info) {
		AudioController.Play ("Popup");
		setLabelText("Panel-timeoutRequester/Label", info);
		showHideItem("Panel-timeoutRequester", true);
		showHideItem("Panel-BGBlack", true);
		
		GameObject myObj = GameObject.Find("Panel-timeoutRequester");
		myObj.transform.localScale = new Vector3(0.1F, 0.1F, 0.1F);
		iTween.ScaleTo (myObj, iTween.Hash("scale", Vector3.one, "time", 0.8f, "easetype", "easeOutElastic"));
	}
	
	/// <summary>
	/// Must run as a coroutine. The wait matches the 0.4 s shrink tween, so the panel is hidden
	/// only after it has shrunk. The stored callback then runs, and both fields are cleared so it
	/// runs once.
	/// </summary>
	public IEnumerator requester_OK () {
		AudioController.Play ("Button");
		GameObject myObj = GameObject.Find("Panel-RequesterOK");
		iTween.ScaleTo (myObj, iTween.Hash("scale", new Vector3(0.1F, 0.1F, 0.1F), "time", 0.4f, "easetype", "easeInBack"));
		yield return new WaitForSeconds (0.4f);
		showHideItem("Panel-RequesterOK", false);
		showHideItem("Panel-BGBlack", false);
		
		if(requesterFunc!=String.Empty) {
			GameObject obj;
			obj=GameObject.Find(requesterObject);
			obj.SendMessage(requesterFunc);
		} 
		requesterFunc=String.Empty;
		requesterObject=String.Empty;
	}
	
	public void requester_Cancel () {
		AudioController.Play ("Button2");
		showHideItem("Panel-RequesterOKCancel", false);
	}
	
	/// <summary>
	/// Fills in the labels and stores func in requesterFunc.
	/// </summary>
	public void showRequester2Choice(String info, String choice1, String choice2, String func) {
		setLabelText("Panel-Requester2Choice/Label", info);
		setLabelText("Panel-Requester2Choice/Button1/Label", choice1);
		setLabelText("Panel-Requester2Choice/Button2/Label", choice2);
		requesterFunc=func;
		
		showHideItem("Panel-Requester2Choice", true);
	}
	
	public void requester_ChoiceBtn1 () {
		AudioController.Play ("Button");
		showHideItem("Panel-Requester2Choice", false);
	}
	
	public void requester_ChoiceBtn2 () {
		AudioController.Play ("Button");
		showHideItem("Panel-Requester2Choice", false);
	}
	
	/// <summary>
	/// The in-game exit button appears only on the game panel and never in online mode. The logo is
	/// hidden on the three full-page panels.
	/// </summary>
	public void setMenu (String toMenu) {
		if(toMenu=="Panel-Game") {
			if(MathGame.playMode!=3) showHideItem("Button-ExitGame", true);
		}
		else showHideItem("Button-ExitGame", false);
		
		if(toMenu=="Panel-HighScores" || toMenu=="Panel-Info" || toMenu=="Panel-MultiplayResults") showHideItem("GameLogo", false);
		else showHideItem("GameLogo", true);
		
		// The outgoing panel is parked and recorded as previousMenu. Only y changes, so x and z
		// layout is kept.
		if(activeMenu!=null) {
			int newY=-2000;
			Vector3 myVector = activeMenu.transform.localPosition;
			myVector.y = newY;
			activeMenu.transform.localPosition = myVector;
			
			previousMenu=activeMenu;
		}
		
		GameObject menuObj = null;
		// The target is found by name, and its name is kept for the Escape handling in Update.
		menuObj = GameObject.Find(toMenu);
		activeMenu=menuObj;
		activeMenuString=toMenu;
		
		int showY=0;
		Vector3 showVector = menuObj.transform.localPosition;
		showVector.y = showY;
		menuObj.transform.localPosition = showVector;
	}
	
	/// <summary>
	/// setMenu records the current panel as previousMenu, and that is then cleared to null. Two
	/// calls in a row therefore do not bounce between two panels; the second call only logs a
	/// warning.
	/// </summary>
	public void goPreviousMenu () {
		if(previousMenu==null) Debug.LogWarning("Previous menu '"+previousMenu+"' is locked, because you done previous menu already.");
		else setMenu(previousMenu.name);
		previousMenu=null;
	}
	
	/// <summary>
	/// Hidden items stay active, only moved to y -2000, so GameObject.Find, which skips inactive
	/// objects, can still locate them.
	/// </summary>
	public void showHideItem (String menu, bool show) {
		GameObject myObj = GameObject.Find(menu);
		
		if(show) {
			int newY=0;
			Vector3 myVector = myObj.transform.localPosition;
			myVector.y = newY;
			myObj.transform.localPosition = myVector;
		}
		else {
			int newY=-2000;
			Vector3 myVector = myObj.transform.localPosition;
			myVector.y = newY;
			myObj.transform.localPosition = myVector;
		}
	}
	
	/// <summary>
	/// Places the item 200 units low and tweens it up to y 0 over 0.7 s.
	/// </summary>
	public void easeUpBottom (String item) {
		GameObject myObj = GameObject.Find(item);
		
		int newY=-200;
		Vector3 myVector = myObj.transform.localPosition;
		myVector.y = newY;
		myObj.transform.localPosition = myVector;
		
		iTween.MoveTo (myObj, iTween.Hash("y", 0, "time", 0.7f, "easetype", "easeOutQuad"));
	}
	
	/// <summary>
	/// Shows the item stretched to 2.5 on y, then bounces it back to 1 over 2 s.
	/// </summary>
	public void tweenItem (String item) {
		GameObject myObj = null;
		myObj = GameObject.Find(item);
		
		int newY=0;
		Vector3 myVector = myObj.transform.localPosition;
		myVector.y = newY;
		myObj.transform.localPosition = myVector;
		
		float newYScale=2.5F;
		Vector3 myVectorScale = myObj.transform.localScale;
		myVectorScale.y = newYScale;
		myObj.transform.localScale = myVectorScale;
		
		iTween.ScaleTo(myObj, iTween.Hash("y", 1f, "time", 2, "easetype", "easeOutElastic"));
	}
	
	public void exitGame () {
		showHideItem("Panel-Clock", false);
		setMenu("Panel-SelectCategory");
		adController.SendMessage("showAd", "GameOver");
	}
	
	/// <summary>
	/// The stretch tween lasts 1 s but the clock is parked after 0.6 s; tweenItem resets the y
	/// scale the next time the clock is shown.
	/// </summary>
	public IEnumerator hideClockAnim () {
		AudioController.Play ("ClockUp");
		
		GameObject clockObj = null;
		clockObj = GameObject.Find("Panel-Clock");
		
		iTween.ScaleTo(clockObj, iTween.Hash("y", 2.5f, "time", 1, "easetype", "easeInOutBack"));
		yield return new WaitForSeconds (0.6f);
		showHideItem("Panel-Clock", false);
	}
	
	/// <summary>
	/// A rating of 0 shows the "no rating" label and leaves the text empty. Ratings 1 to 5 show the
	/// matching sprite and name. hideHighScoreRatingElements must run first so an earlier rating's
	/// sprite does not remain.
	/// </summary>
	public void showHighScoreRatings (String cat, int rating) {
		GameObject myObj=null;
		
		if(rating==0) myObj = GameObject.Find("Panel-HighScores/Rating-"+cat+"/Label-NoRating");
		else myObj = GameObject.Find("Panel-HighScores/Rating-"+cat+"/Sprite (Rating"+rating+")");
		int newY=0;
		Vector3 myVector = myObj.transform.localPosition;
		myVector.y = newY;
		myObj.transform.localPosition = myVector;
		
		String ratingText=String.Empty;
		if(rating==1) ratingText="Beginner";
		if(rating==2) ratingText="Average";
		if(rating==3) ratingText="Smart";
		if(rating==4) ratingText="Intelligent";
		if(rating==5) ratingText="Genius";
		setLabelText("Panel-HighScores/Rating-"+cat+"/Label-Rating", ratingText);
	}
	
	public void hideHighScoreRatingElements () {
		hideHSRE("Plus");
		hideHSRE("Minus");
		hideHSRE("Multiply");
		hideHSRE("Divide");
	}
	
	/// <summary>
	/// Parks the "no rating" label and all five rating sprites for one category.
	/// </summary>
	public void hideHSRE (String cat) {
		GameObject myObj=null;
		myObj = GameObject.Find("Panel-HighScores/Rating-"+cat+"/Label-NoRating");
		int newY=-2000;
		Vector3 myVector = myObj.transform.localPosition;
		myVector.y = newY;
		myObj.transform.localPosition = myVector;
		
		for(int i = 1; i < 6; i++) {
			myObj = GameObject.Find("Panel-HighScores/Rating-"+cat+"/Sprite (Rating"+i+")");
			newY=-2000;
			myVector = myObj.transform.localPosition;
			myVector.y = newY;
			myObj.transform.localPosition = myVector;
		}
	}
	
	/// <summary>
	/// Looks up the NGUI component by type name. Its sliderValue runs from 0 to 1, and the volumes
	/// are stored on that scale.
	/// </summary>
	public float readSlider (String objectName) {
		UISlider mySlider = null;
		GameObject sliderObj = null;
		
		sliderObj = GameObject.Find(objectName);
		mySlider = sliderObj.GetComponent("UISlider") as UISlider;
		return mySlider.sliderValue;
	}
	
	public void setSlider (String objectName, float val) {
		UISlider mySlider = null;
		GameObject sliderObj = null;
		
		sliderObj = GameObject.Find(objectName);
		mySlider = sliderObj.GetComponent("UISlider") as UISlider;
		mySlider.sliderValue=val;
	}
	
	public bool readCheckBox (String objectName) {
		UICheckbox myCheckBox = null;
		GameObject checkBoxObj = null;
		
		checkBoxObj = GameObject.Find(objectName);
		myCheckBox = checkBoxObj.GetComponent("UICheckbox") as UICheckbox;
		return myCheckBox.isChecked;
	}
	
	public void setCheckBox (String objectName, bool state) {
		UICheckbox myCheckBox = null;
		GameObject checkBoxObj = null;
		
		checkBoxObj = GameObject.Find(objectName);
		myCheckBox = checkBoxObj.GetComponent("UICheckbox") as UICheckbox;
		myCheckBox.isChecked=state;
	}
	
	public void setLabelText (String objectName, String myText) {
		UILabel myLabel = null;
		GameObject labelObj = null;
		
		labelObj = GameObject.Find(objectName);
		myLabel = labelObj.GetComponent("UILabel") as UILabel;
		myLabel.text = myText;
	}
	
	public String readLabelText (String objectName) {
		UILabel myLabel = null;
		GameObject labelObj = null;
		
		labelObj = GameObject.Find(objectName);
		myLabel = labelObj.GetComponent("UILabel") as UILabel;
		return myLabel.text;
	}
	
	/// <summary>
	/// Turning off automatic makes the UI root use manualHeight, so the screen height maps to
	/// newHeight virtual pixels; the previous setting is logged first.
	/// </summary>
	public void setFixedHeight(int newHeight) {
		UIRoot myRoot = null;
		GameObject rootObj = null;
		
		rootObj = GameObject.Find("UI Root (2D)");
		myRoot = rootObj.GetComponent("UIRoot") as UIRoot;
		Debug.Log("automatic="+myRoot.automatic);
		myRoot.automatic = false;
		myRoot.manualHeight = newHeight;
	}
}
