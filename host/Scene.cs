// The engine's part of the game's scene: builds the objects the scripts look up, by the names they
// use, with the inspector links set. Hidden elements sit at y = -2000, as the scripts hide them.
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Each object the scripts look up is made here under the name they use. Program's send, set,
	/// get and show reach these objects by the same paths.
	/// </summary>
	public static class Scene
	{
		/// <summary>
		/// Show skips any object whose x or y has a magnitude of 1000 or more. Panels start at this
		/// y until a script moves them.
		/// </summary>
		const float Hidden = -2000f;

		/// <summary>Builds "math" (the game) or "turnbased" (the generic Photon layer) before the first frame.</summary>
		public static void Build(string kind, string adConfigUrl)
		{
			Engine.Reset();
			// Only the exact kind "turnbased" builds the Photon-only scene; any other kind, not
			// just "math", builds the game.
			if (kind == "turnbased")
			{
				// The PhotonView shares this object with RPC_TurnBased_Controller because RPCs go
				// to the components of the object whose name the view sends, here PhotonTS.
				GameObject ts = new GameObject("PhotonTS");
				ts.AddComponent<PhotonTS>().debug = true;
				ts.AddComponent<RPC_TurnBased_Controller>();
				ts.AddComponent<PhotonView>();
				return;
			}
			// The root stays at y = 0, and Program.Path leaves its name out of every path.
			Transform root = Make("UI Root (2D)", null, 0f).transform;
			root.gameObject.AddComponent<UIRoot>();
			Make("GameLogo", root, 0f);
			// Each panel starts hidden. Its children sit at 0 locally, so they are hidden or shown
			// along with it.
			foreach (string panel in new[] { "Panel-MainMenu", "Panel-PlayMode", "Panel-SelectCategory", "Panel-Info", "Panel-BGBlack", "Panel-ChallengeFriends" })
				Make(panel, root, Hidden);

			Transform settings = Make("Panel-Settings", root, Hidden).transform;
			Make("Slider-Music", settings, 0f).AddComponent<UISlider>();
			Make("Slider-Sfx", settings, 0f).AddComponent<UISlider>();
			Make("Checkbox", settings, 0f).AddComponent<UICheckbox>();

			Transform names = Make("Panel-PlayerNames", root, Hidden).transform;
			// Four player inputs, each holding an Offset with a placeholder label and a glow
			// sprite that flashes.
			for (int i = 1; i <= 4; i++)
			{
				GameObject input = Make("Input-Player" + i, names, 0f);
				input.AddComponent<UIInput>();
				Transform offset = Make("Offset", input.transform, 0f).transform;
				Label("Label", offset, "Type name here");
				GameObject glow = Make("SlicedSprite (Glow - Outer)", offset, 0f);
				glow.AddComponent<UISlicedSprite>();
				glow.AddComponent<AlphaFlash>();
			}
			Transform addDelete = Make("AddDeleteOffset", names, 100f).transform;
			Make("AddPlayer-Offset", addDelete, 0f);
			Make("DelPlayer-Offset", addDelete, 0f);

			Transform scores = Make("Panel-HighScores", root, Hidden).transform;
			foreach (string cat in new[] { "Plus", "Minus", "Multiply", "Divide" })
			{
				Transform rating = Make("Rating-" + cat, scores, 0f).transform;
				Label("Label-NoRating", rating, "No rating");
				// The five rating sprites get their own Hidden offset, so they stay off Show's
				// list even after Panel-HighScores is moved into view.
				for (int i = 1; i <= 5; i++) Make("Sprite (Rating" + i + ")", rating, Hidden).AddComponent<UISprite>();
				Label("Label-Rating", rating, string.Empty);
			}
			// Creates myScore-Category0 to myScore-Category3, each with a Label starting at 0.
			for (int i = 0; i < 4; i++) Label("Label", Make("myScore-Category" + i, scores, 0f).transform, "0");
			Label("Label-myTotalScore", scores, "0");
			Label("Label", Make("OnlineRating", scores, Hidden).transform, string.Empty);
			Make("Offset-GameCenter", scores, Hidden);

			Transform game = Make("Panel-Game", root, Hidden).transform;
			Transform offsetGame = Make("Offset-Game", game, 0f).transform;
			Transform question = Make("Question", offsetGame, 0f).transform;
			Label("MathLabel", question, string.Empty);
			Make("Sprite (Popup requester BG)", question, 0f).AddComponent<UISprite>();
			Label("MathLabel2", offsetGame, string.Empty);
			Make("Button-Next-Offset", game, Hidden);
			// Button-OK-Offset hangs from the root, not from Panel-Game, so it is shown or hidden
			// separately from the game panel.
			Transform ok = Make("Button-OK-Offset", root, Hidden).transform;
			Label("Label", Make("Button-OKFinish", ok, 0f).transform, "OK");
			Label("Label-myScore", Make("Panel-myScore", root, Hidden).transform, string.Empty);
			Make("NewHighScore", root, Hidden).AddComponent<UISprite>();
			// Unlike the panels, this offset starts at y = 0, so Show lists its LEVEL UP! header
			// from the first frame unless a script moves it.
			Transform rc = Make("Offset-RatingCategory", root, 0f).transform;
			Label("Label-Header", rc, "LEVEL UP!");
			Label("Label-Under", rc, string.Empty);
			for (int i = 1; i <= 5; i++) Make("Rating" + i, rc, Hidden).AddComponent<UISprite>();

			Transform numPad = Make("Panel-NumPad", game, Hidden).transform;
			// The keys are named by their digit, 0 to 9.
			for (int i = 0; i <= 9; i++) Make(i.ToString(), numPad, 0f);
			Make("Button-Clear", numPad, 0f);

			GameObject clock = Make("Panel-Clock", root, Hidden);
			Stopwatch stopwatch = clock.AddComponent<Stopwatch>();
			Transform offsetClock = Make("Offset-Clock", clock.transform, 0f).transform;
			// Sprites are named in steps of five: i = 1 gives Sprite (5), i = 12 gives Sprite
			// (60).
			for (int i = 1; i <= 12; i++) Make("Sprite (" + i * 5 + ")", offsetClock, 0f).AddComponent<UISprite>();

			Make("Button-ExitGame", root, Hidden);
			Make("Button-Exit-Offset", root, Hidden);
			Transform results = Make("Panel-MultiplayResults", root, Hidden).transform;
			for (int i = 1; i <= 4; i++)
			{
				Transform winner = Make("Winner" + i, results, 0f).transform;
				// x = 1000 keeps each winner slot off Show's list until a script places it.
				winner.localPosition = new Vector3(1000f, 0f, 0f);
				Label("Label-Name", winner, string.Empty);
				Label("Label-Results", winner, string.Empty);
			}

			Transform flash = Make("Panel-FlashMessage", root, Hidden).transform;
			Label("Label-FlashMessage", flash, string.Empty).gameObject.AddComponent<AlphaFlashLabel>();
			Label("Label-TextUnder", flash, string.Empty);
			foreach (string requester in new[] { "Panel-RequesterOK", "Panel-RequesterOKCancel", "Panel-timeoutRequester" })
				Label("Label", Make(requester, root, Hidden).transform, string.Empty);
			Transform choice = Make("Panel-Requester2Choice", root, Hidden).transform;
			Label("Label", choice, string.Empty);
			Label("Label", Make("Button1", choice, 0f).transform, string.Empty);
			Label("Label", Make("Button2", choice, 0f).transform, string.Empty);

			Transform social = Make("Panel-Social", root, Hidden).transform;
			Transform buttons = Make("Botton-Offset", Make("ChallengeFriends-Offset", social, 0f).transform, 0f).transform;
			foreach (string button in new[] { "Button-Email", "Button-SMS", "Button-Facebook", "Button-GC" })
				Make(button, buttons, 0f);
			// Label makes it at y = 0, so it is moved to Hidden afterward.
			Label("LabelDebug", root, string.Empty).transform.localPosition = new Vector3(0f, Hidden, 0f);

			// HolyEffect has no parent; it is turned into a prefab and then given to MathGame
			// below.
			GameObject holy = new GameObject("HolyEffect");
			holy.AddComponent<SM_destroyThisTimed>();
			holy.MakePrefab();

			GameObject gui = new GameObject("GUI-Controller");
			gui.AddComponent<GUI_Controller>();
			// These assignments set the links an inspector would otherwise hold: MathGame gets the
			// clock object, the GUI controller and the effect prefab.
			MathGame math = new GameObject("MathGame").AddComponent<MathGame>();
			math.stopWatchObj = stopwatch.gameObject;
			math.GUIController = gui;
			math.holyEffect = holy;
			// Same pairing as PhotonTS: the view sits on the object named PhotonGameControl, so
			// RPCs sent through it reach that object's components.
			GameObject photon = new GameObject("PhotonGameControl");
			photon.AddComponent<PhotonGameControl>().debug = true;
			photon.AddComponent<PhotonView>();
			// The ad config URL comes from Main, taken from --adconfig or ADCONFIG_URL.
			AdController ads = new GameObject("AdController").AddComponent<AdController>();
			ads.gameName = "mathquiz";
			ads.configFileUrl = adConfigUrl;
			tsChartBoost chartBoost = new GameObject("tsChartBoost").AddComponent<tsChartBoost>();
			chartBoost.appId_android = "example-chartboost-app";
			chartBoost.appSignature_android = "example-chartboost-signature";
			tsRevMob revMob = new GameObject("tsRevMob").AddComponent<tsRevMob>();
			revMob.appId_android = "example-revmob-app";
			tsAdMob adMob = new GameObject("tsAdMob").AddComponent<tsAdMob>();
			adMob.publiserId_ios = "example-admob-ios";
			adMob.publiserId_android = "example-admob-android";
			FacebookTS facebook = new GameObject("FacebookTS").AddComponent<FacebookTS>();
			facebook.twitterConsumerKey = "example-twitter-key";
			facebook.twitterConsumerSecret = "example-twitter-secret";
			facebook.composerPic = new Texture2D(64, 64);
			facebook.postTwitterImage = true;
			new GameObject("GameCenter").AddComponent<GameCenter>();
			new GameObject("GameFunctions").AddComponent<GameFunctions>();
			new GameObject("Icon").AddComponent<test>().fbTex = new Texture2D(64, 64);
		}

		/// <summary>
		/// Every object gets x = 0, z = 0 and the given local y. A null parent leaves it at top
		/// level.
		/// </summary>
		static GameObject Make(string name, Transform parent, float y)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(0f, y, 0f);
			return go;
		}

		static UILabel Label(string name, Transform parent, string text)
		{
			UILabel label = Make(name, parent, 0f).AddComponent<UILabel>();
			label.text = text;
			return label;
		}
	}
}
