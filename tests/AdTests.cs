using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AdTests
	{
		/// <summary>
		/// The config text the tests expect to be stored in place of a cached one that is older or
		/// invalid; its MAINM entry names the main-menu networks CHART and RVMOB.
		/// </summary>
		const string BuiltIn = "_||MYVER:1.0||PROMO:0||SPLIT:0||OPGAM:0||MAINM:1CHART1,RVMOB2||BETLV:0||INGAM:0||GAMOV:2CHART1||";

		/// <summary>A config text, all placements off but the given "KEY:value" parts.</summary>
		static string Cfg(string parts, string ver = "1.0")
		{
			string text = "_||MYVER:" + ver + "||PROMO:0||SPLIT:0||OPGAM:0||MAINM:0||BETLV:0||INGAM:0||GAMOV:0||";
			// Each part replaces the placement with the same six-character head, up to the next
			// '|'. For example, Cfg("INGAM:3ADMOB1,CHART2", "2.0") turns "INGAM:0" into
			// "INGAM:3ADMOB1,CHART2" and sets MYVER to 2.0. A part shorter than six characters
			// throws.
			foreach (string p in parts.Split(' ', StringSplitOptions.RemoveEmptyEntries)) text = Regex.Replace(text, p.Substring(0, 6) + "[^|]*", p);
			return text;
		}

		/// <summary>Starts the game and gives the config fetch real time until AdController has its answer.</summary>
		static Game Start(string prefs, string url = "http://127.0.0.1:9/")
		{
			Game game = new Game(prefs, adConfig: url);
			// Up to 300 rounds of 0.2 simulated seconds, each followed by 50 ms of real sleep so
			// that the download task, which runs off the game clock, can finish. The loop stops at
			// the first "Server response" or "www error" in the log and returns anyway if neither
			// shows up.
			for (int i = 0; i < 300 && !Regex.IsMatch(game.log.ToString(), "Server response|www error"); i++)
			{
				game.Run("wait 0.2");
				Thread.Sleep(50);
			}
			return game;
		}

		static int Count(Game game, string text) => Regex.Matches(game.log.ToString(), Regex.Escape(text)).Count;

		/// <summary>Serves one HTTP answer on this machine; a null body is a server that never answers.</summary>
		sealed class Server : IDisposable
		{
			/// <summary>
			/// Port 0 lets the system pick a free port, which Url reads back once the constructor
			/// has started the listener.
			/// </summary>
			readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			public string request = string.Empty;
			public string Url => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";

			public Server(string body)
			{
				listener.Start();
				// With a null body the listener is started but never accepts, so a client can
				// connect yet gets no answer.
				if (body != null) Task.Run(() =>
				{
					using TcpClient client = listener.AcceptTcpClient();
					NetworkStream s = client.GetStream();
					byte[] buffer = new byte[4096];
					// Only the first read of at most 4096 bytes is kept; it holds the request line
					// that the tests check.
					request = Encoding.ASCII.GetString(buffer, 0, s.Read(buffer));
					byte[] b = Encoding.UTF8.GetBytes(body);
					s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + b.Length + "\r\nConnection: close\r\n\r\n").Concat(b).ToArray());
				});
			}

			public void Dispose() => listener.Stop();
		}

		[Fact]
		public void StartFetchesTheConfigAndCachesIt()
		{
			string served = Cfg("INGAM:3ADMOB1,CHART2", "2.0");
			using (Server server = new Server(served))
			using (Game game = Start(null, server.Url))
			{
				Assert.StartsWith("GET /mathquiz.txt?platform=android&ver=1 HTTP/1.1", server.request);
				Assert.Contains("string configText=" + served + "\n", game.Prefs);
				// The served INGAM value "3ADMOB1,CHART2" parses into the networks "ADMOB,CHART"
				// and the weights "1,2"; MAINM stays 0, which leaves the main-menu placement off.
				Assert.Equal("ADMOB,CHART", game.Get("AdController AdController.adInGameAdNetwork"));
				Assert.Equal("1,2", game.Get("AdController AdController.adInGameWeight"));
				Assert.Equal("False", game.Get("AdController AdController.adMainMenuActive"));
			}
		}

		[Theory]
		[InlineData("1.0", "none", true)] // an equal cached version is used when the fetch fails
		[InlineData("0.5", "none", false)] // an older cached version gives way to the built-in text
		[InlineData("bad", "none", false)] // so does an invalid cached text
		[InlineData("1.0", "no config here", true)] // a served text without "MYVER:" is ignored
		[InlineData("1.0", null, true)] // a server that never answers is given up after 15 s
		public void CachedConfigStandsUnlessInvalidOrOlder(string version, string served, bool used)
		{
			// "garbage" stands for the invalid cache; otherwise the cache differs from BuiltIn in
			// MAINM:4ADMOB1, so the main-menu networks show which text won.
			string cached = version == "bad" ? "garbage" : Cfg("MAINM:4ADMOB1", version);
			using (Server server = new Server(served))
			using (Game game = Start("string configText=" + cached, served == "none" ? "http://127.0.0.1:9/" : server.Url))
			{
				Assert.Contains("string configText=" + (used ? cached : BuiltIn) + "\n", game.Prefs);
				Assert.Equal(used ? "ADMOB" : "CHART,RVMOB", game.Get("AdController AdController.adMainMenuAdNetwork"));
			}
		}

		[Fact]
		public void MasterEnableOffSkipsTheFetchAndTheAdsFromTheNextStart()
		{
			string prefs;
			using (Game first = Start("string configText=" + Cfg("INGAM:1RVMOB1")))
			{
				AdController.setMasterEnableFalse();
				// Read before Dispose deletes the data folder.
				prefs = first.Prefs;
			}
			Assert.Contains("int mEnable_AdC=2", prefs);
			// Built without Start, so nothing waits for a fetch. The log has no "url=" line and
			// there is no RevMob show despite INGAM:1RVMOB1, which ties both to the stored
			// mEnable_AdC=2.
			using (Game game = new Game(prefs))
			{
				game.Run("wait 1", "send AdController showAdInGame", "wait 1");
				Assert.DoesNotContain("url=", game.log.ToString());
				Assert.Equal(0, Count(game, "RevMob shows"));
			}
		}

		[Fact]
		public void MainMenuAndGameOverShowChartBoostThroughTheScene()
		{
			using (Game game = Start(null))
			{
				game.Run("set ChartBoostAndroid.cacheFails true", "send GUI-Controller setMainMenu", "wait 0.2");
				Assert.Equal(1, Count(game, "ChartBoostAndroid shows a full-screen interstitial"));
				Assert.Equal(3, Count(game, "ChartBoostAndroid caching an interstitial")); // the one after the show fails and is cached again
				// The 120 s wait ends the gap after the main-menu show. exitGame alone then shows
				// nothing, and exitMultiplayResults shows the second ad: one show per two calls,
				// as BuiltIn's GAMOV value starts with 2.
				game.Run("wait 120", "send GUI-Controller exitGame", "wait 0.2");
				Assert.Equal(1, Count(game, "ChartBoostAndroid shows"));
				game.Run("send GUI-Controller exitMultiplayResults", "wait 0.2");
				Assert.Equal(2, Count(game, "ChartBoostAndroid shows"));
			}
		}

		[Fact]
		public void ShowAfterCountsAndTheGapHoldsOnlyMainMenuBetweenLevelsAndGameOver()
		{
			using (Game game = Start("string configText=" + Cfg("OPGAM:1RVMOB1 MAINM:2RVMOB1 BETLV:1RVMOB1 INGAM:1RVMOB1 GAMOV:1RVMOB1")))
			{
				// Every show-after count is 1 except MAINM, which is 2. The first MainMenu call
				// only counts and the second shows (1). BetweenLevels and GameOver fall in the gap
				// and stay at 1. InGame and OpenGame ignore the gap (2, then 3). The last two
				// MainMenu calls are held again.
				string[] steps = { "MainMenu", "MainMenu", "BetweenLevels", "GameOver", "InGame", "OpenGame", "MainMenu", "MainMenu" };
				int[] shown = { 0, 1, 1, 1, 2, 3, 3, 3 };
				for (int i = 0; i < steps.Length; i++)
				{
					game.Run("send AdController showAd" + steps[i], "wait 0.1");
					Assert.Equal(shown[i], Count(game, "RevMob shows"));
				}
				// After 120 simulated seconds the gap has passed, and a single MainMenu call shows
				// the fourth ad.
				game.Run("wait 120", "send AdController showAdMainMenu");
				Assert.Equal(4, Count(game, "RevMob shows"));
			}
		}

		[Fact]
		public void NetworksAreTriedInTurnAndTheBannerBlocksAdMobUntilRemoved()
		{
			using (Game game = new Game("string configText=" + Cfg("INGAM:1CHART1,RVMOB1,ADMOB1")))
			{
				game.Run("set AdController AdController.gameName AdController");
				// This is Start's wait, but only for "www error", since this game fetches from the
				// failing default address.
				for (int i = 0; i < 300 && !game.log.ToString().Contains("www error"); i++) { game.Run("wait 0.2"); Thread.Sleep(50); }
				// Three in-game shows over CHART, RVMOB and ADMOB with equal weights: one reaches
				// ChartBoost and two reach RevMob, the later RevMob show coming after the failure
				// that tsRevMob reports.
				game.Run("send AdController showAdInGame", "send AdController showAdInGame", "send tsRevMob AdDidFail Fullscreen", "send AdController showAdInGame");
				Assert.Equal(1, Count(game, "ChartBoostAndroid shows"));
				Assert.Equal(2, Count(game, "RevMob shows"));
				// Two more shows bring one AdMob banner. The debug label then holds an ADMOB try
				// with ok=False, and hiding and showing act on that one banner.
				game.Run("send AdController showAdInGame", "send AdController showAdInGame", "send AdController guiHideBanner", "send AdController guiShowBanner");
				Assert.Equal(1, Count(game, "AdMobAndroid banner phone320x50"));
				Assert.Contains("tNetwork=ADMOB, ok=False", game.Label("LabelDebug"));
				Assert.Equal(1, Count(game, "AdMobAndroid banner hidden"));
				Assert.Equal(1, Count(game, "AdMobAndroid banner shown"));
				// Once the banner is removed, three more shows give a second banner request and
				// one received AdMob ad.
				game.Run("wait 0.2", "send AdController guiRemoveBanner", "send AdController showAdInGame", "send AdController showAdInGame", "send AdController showAdInGame");
				Assert.Equal(1, Count(game, "AdMobAndroid banner removed"));
				Assert.Equal(2, Count(game, "AdMobAndroid banner phone320x50"));
				Assert.Equal(1, Count(game, "AdMob: Ad received!"));
			}
		}

		[Theory]
		[InlineData(1, "0.9", "0.9")] // type 1 keeps the value drawn for this install
		[InlineData(1, "0", "new")] // a reset value is drawn anew
		[InlineData(0, "0.9", "0")] // SPLIT 0 resets it
		[InlineData(2, null, null)] // type 2 draws per ad and stores nothing
		public void SplitTestPicksTheFirstNetworkTried(int type, string stored, string kept)
		{
			// Game turns each "; " into a new line, so the stored splitTest value lands on its own
			// prefs line.
			string prefs = "string configText=" + Cfg("SPLIT:" + type + " INGAM:1CHART1,RVMOB1") + (stored == null ? string.Empty : "; float splitTest=" + stored);
			using (Game game = Start(prefs))
			{
				for (int i = 0; i < 20; i++) game.Run("send AdController showAdInGame", "wait 0.1");
				// With no splitTest line, as for type 2, the failed match gives an empty string,
				// which is what a null kept is compared with.
				string value = Regex.Match(game.Prefs, "float splitTest=(.*)").Groups[1].Value;
				if (kept == "new") Assert.NotEqual(0f, float.Parse(value));
				else Assert.Equal(kept ?? string.Empty, value);
				int chart = Count(game, "ChartBoostAndroid shows"), revMob = Count(game, "RevMob shows");
				Assert.Equal(20, chart + revMob);
				if (type == 2) Assert.True(chart > 0 && revMob > 0);
				else Assert.Equal(float.Parse(value) < 0.5f ? 20 : 0, chart);
			}
		}

		[Fact]
		public void RevMobOpensTheScheduledNotificationOnFocusAndQuitQuits()
		{
			using (Game game = new Game())
			{
				// The first focus comes before any notification is scheduled; the second comes
				// after scheduleNotification and opens it.
				game.Run("send tsRevMob OnApplicationFocus", "wait 0.1", "send tsRevMob scheduleNotification", "send tsRevMob OnApplicationFocus");
				Assert.Equal(1, Count(game, "RevMob: no notification to open"));
				Assert.Equal(1, Count(game, "RevMob opens the scheduled notification's ad"));
				// guiQuitApp asks the application to quit and, as the prefs file shows, stores
				// socialPostCount as 0.
				game.Run("send AdController guiQuitApp");
				Assert.True(Application.quitRequested);
				Assert.Contains("int socialPostCount=0", game.Prefs);
			}
		}
	}
}
