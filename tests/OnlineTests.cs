// Online play and the turn-based layer: the game in-process against the server stand-in and a second host.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using TB = RPC_TurnBased_Controller;

namespace Tests
{
	/// <summary>PHOTON_SERVER on a free port, the server there (unless not wanted) and a second host.</summary>
	sealed class Net : IDisposable
	{
		/// <summary>
		/// Prefs with a ranking in all four categories, which online play requires; the same text
		/// goes to the in-process game and, one entry per line, to the second host's
		/// PlayerPrefs.txt.
		/// </summary>
		internal const string Ranked = "int Rankings0=1; int Rankings1=1; int Rankings2=1; int Rankings3=1; int checkBox=0";
		/// <summary>
		/// Unique temporary data folder for the second host, deleted in Dispose.
		/// </summary>
		readonly string data = Path.Combine(Path.GetTempPath(), "mathhost-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Both output buffers are filled from the processes' output threads, so every read and
		/// write locks them.
		/// </summary>
		readonly StringBuilder serverOut = new StringBuilder(), hostOut = new StringBuilder();
		readonly Process server, host;
		/// <summary>
		/// Counter that gives each Get its own marker command.
		/// </summary>
		int marks;

		/// <summary>
		/// With server false, PHOTON_SERVER still points at a port nobody listens on; with scene
		/// null, no second host is started and Type and Get cannot be used.
		/// </summary>
		public Net(string scene = null, bool server = true)
		{
			// Binding to port 0 lets the OS pick a free port, which is released again so the
			// server can take it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			// Set before any process starts, so both children inherit it.
			Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port);
			free.Stop();
			DirectoryInfo bin = new DirectoryInfo(AppContext.BaseDirectory);
			// Finds PhotonServer.dll four folders above the test output, reusing the output's last
			// two folder names so the same configuration and framework folders are used.
			if (server) this.server = Start(Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, "stubs/PhotonServer/bin", bin.Parent.Name, bin.Name, "PhotonServer.dll"), string.Empty, serverOut);
			// Here "server" is the bool parameter, not the field, so with no server this returns
			// at once; otherwise it waits up to 15 s for "listening" in the server output.
			Until(() => !server || Text(serverOut).Contains("listening"));
			if (scene == null) return;
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), Ranked.Replace("; ", "\n"));
			host = Start(Path.Combine(bin.FullName, "host.dll"), "--data \"" + data + "\" --scene " + scene + " --adconfig http://127.0.0.1:9/", hostOut);
		}

		static Process Start(string dll, string args, StringBuilder output)
		{
			Process p = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args) { RedirectStandardInput = true, RedirectStandardOutput = true });
			// Each line gets a newline appended, so later searches can match whole lines.
			p.OutputDataReceived += (s, e) => { lock (output) output.Append(e.Data + "\n"); };
			p.BeginOutputReadLine();
			return p;
		}

		static string Text(StringBuilder output) { lock (output) return output.ToString(); }

		public string Log => Text(hostOut);
		/// <summary>
		/// Writes each line to the host's standard input as one command.
		/// </summary>
		public void Type(params string[] lines) => Array.ForEach(lines, host.StandardInput.WriteLine);

		// What the second host prints for "get WHAT" once it has run the commands typed before.
		public string Get(string what)
		{
			// The marker is not a command the host knows, so its error line comes after the result
			// of the get; waiting for "command: mark3\n" cannot be satisfied by "mark30".
			string mark = "mark" + ++marks, log = null;
			Type("get " + what, mark);
			Until(() => (log = Log).Contains("command: " + mark + "\n"));
			// For a log ending in "...\n0.5\nUnknown command: mark3\n", everything from the error
			// line on is cut and the last remaining line, "0.5", is returned.
			return log.Remove(log.IndexOf("\nUnknown command: " + mark)).Split('\n').Last();
		}

		public void Until(Func<bool> done, Game game = null)
		{
			// Polls until done, for at most 15 s of wall-clock time; with a game, each round runs
			// "wait 0.1" on it instead of sleeping 50 ms, so the in-process game keeps advancing
			// while the test waits.
			for (DateTime end = DateTime.Now.AddSeconds(15); !done(); game?.Run("wait 0.1"), Thread.Sleep(game == null ? 50 : 0))
			{
				// The timeout message carries both logs for diagnosis.
				if (DateTime.Now > end) throw new TimeoutException("second host:\n" + Log + "\nserver:\n" + Text(serverOut));
			}
		}

		public void Dispose()
		{
			// Kill(true) ends each whole process tree; the environment variable and data folder
			// are then cleared for the next test.
			foreach (Process p in new[] { host, server }.Where(p => p != null)) { p.Kill(true); p.WaitForExit(); }
			Environment.SetEnvironmentVariable("PHOTON_SERVER", null);
			if (Directory.Exists(data)) Directory.Delete(data, true);
		}
	}

	public class OnlineTests
	{
		/// <summary>
		/// R prefixes the static fields of the turn-based controller for the host's get and set
		/// commands.
		/// </summary>
		const string Question = "Panel-Game/Offset-Game/Question/MathLabel", R = "RPC_TurnBased_Controller.";

		/// <summary>
		/// Two set commands, message first and command second; the message is quoted so "hi there"
		/// stays one value.
		/// </summary>
		static string[] Out(string command, string message = "") => new[] { "set " + R + "gameMessageOut \"" + message + "\"", "set " + R + "gameCommandOut " + command };

		static string Status => MathGame.myOnlineGameStatus;

		/// <summary>
		/// "12" becomes presses of 1 and 2 followed by checkAnswer.
		/// </summary>
		static string[] Keys(string answer) => answer.Select(d => "send MathGame pressNumPad @Panel-NumPad/" + d).Append("send MathGame checkAnswer").ToArray();

		static Game Start(Game game)
		{
			// Starts in real time so the network traffic has time to arrive.
			game.commands.realTime = true;
			game.Run("wait 0.2", "send GUI-Controller MainMenu_Play", "send GUI-Controller playMode_Online");
			return game;
		}

		[Fact]
		public void OnlineGameToResultsSavesTheWin()
		{
			using (Net net = new Net("math"))
			using (Game game = Start(new Game("int Rankings0=2; int Rankings1=2; int Rankings2=3; int Rankings3=1; int checkBox=0")))
			{
				Assert.Equal("FINDING PLAYER...", game.Label("Label-FlashMessage"));
				// Passing game keeps the in-process game running while it connects and makes a
				// room.
				net.Until(() => PhotonNetwork.room != null, game);
				// The second host goes online afterwards and joins that room.
				net.Type("wait 0.2", "send GUI-Controller playMode_Online", "wait 2");
				net.Until(() => Status == "gamestarted", game);
				// Once the game starts, the check for a missing opponent must be off.
				Assert.Equal("False", game.Get("PhotonGameControl PhotonGameControl.connectToOtherPlayer")); // no opponent timeout later
				Assert.Equal("1", game.Get("MathGame MathGame.difficultyLevel"));
				string[] texts = game.Get("MathGame MathGame.stykkeTexter").Split(','), answers = game.Get("MathGame MathGame.correctAnswers").Split(',');
				// Each question text is "a op b", so token 1 is the operator: two questions each
				// of plus, minus, multiply and divide, in that order.
				Assert.Equal("++--**//", string.Concat(texts.Select(t => t.Split(' ')[1])));
				// The second host shows the same first question, so both players get the same
				// questions.
				Assert.Equal(texts[0], net.Get(Question + " UILabel.text"));
				// Game time now runs simulated, so the fixed waits below take no real time.
				game.commands.realTime = false;
				for (int i = 0; i < 8; i++) game.Run(Keys(answers[i]).Append("wait 5.1").ToArray()); // the Next step comes by itself
				Assert.StartsWith("Results:\n8 of 8 correct.", game.Label("MathLabel2"));
				game.Run("send MathGame okButtonPressed");
				Assert.Equal("Waiting opponent...", game.Label("Label-FlashMessage"));
				// The second host answers the first four correctly and skips the other four,
				// giving 4 of 8.
				for (int i = 0; i < 8; i++) net.Type((i < 4 ? Keys(answers[i]) : new string[0]).Append("send MathGame nextButtonPressed").ToArray());
				game.commands.realTime = true;
				// Real time again while the host's answers arrive over the network.
				net.Until(() => game.Show().Contains("panel Panel-MultiplayResults"), game);
				Assert.Equal("1. You", game.Label("Winner1/Label-Name"));
				Assert.StartsWith("2. Guest", game.Label("Winner2/Label-Name"));
				Assert.StartsWith("(4/8) in ", game.Label("Winner2/Label-Results"));
				// The win is saved in prefs.
				Assert.Contains("int ow=1", game.Prefs);
				game.Run("send GUI-Controller exitMultiplayResults");
				Assert.Contains("panel Panel-PlayMode", game.Show());
				Assert.False(PhotonNetwork.connected);
			}
		}

		[Fact]
		public void UnrankedIsRefusedAndNoServerEndsTheSearch()
		{
			using (Game game = Start(new Game("int Rankings0=1; int Rankings1=1; int Rankings2=1; int checkBox=0")))
				Assert.Equal("You must practice every category before you can play Online.", game.Label("Panel-RequesterOK/Label"));
			using (Net net = new Net(server: false))
			using (Game game = Start(new Game(Net.Ranked)))
			{
				// With no server at the address, the search starts and then ends in
				// "disconnected", back at the play mode panel with no finding-player message.
				Assert.Equal("findingplayer", Status);
				net.Until(() => Status == "disconnected", game);
				Assert.Contains("panel Panel-PlayMode", game.Show());
				Assert.DoesNotContain("FINDING PLAYER", game.Show());
			}
		}

		[Fact]
		public void NoOpponentFor30SecondsRaisesTheChallengeAndExitLeaves()
		{
			using (Net net = new Net())
			using (Game game = Start(new Game(Net.Ranked)))
			{
				net.Until(() => PhotonNetwork.room != null, game);
				game.commands.realTime = false;
				// Simulated time: at 29 s the social panel is not shown yet, at 30.8 s it is, with
				// the search still going on.
				game.Run("wait 29");
				Assert.DoesNotContain("Panel-Social", game.Show());
				game.Run("wait 1.8");
				Assert.Contains("panel Panel-Social", game.Show());
				Assert.Contains("FINDING PLAYER...", game.Show());
				game.Run("send GUI-Controller exitButton");
				Assert.Contains("panel Panel-MainMenu", game.Show());
				// Exit both disconnects and sets the status to "disconnected".
				Assert.False(PhotonNetwork.connected || Status != "disconnected");
			}
		}

		[Fact]
		public void OpponentLeavingMidGameGivesTheWin()
		{
			using (Net net = new Net("math"))
			{
				net.Type("wait 0.2", "send GUI-Controller playMode_Online", "wait 1");
				// The second host makes the room first, then waits 3 s more so the in-process game
				// joins it.
				net.Until(() => net.Log.Contains("Created Room"));
				net.Type("wait 3");
				using (Game game = Start(new Game(Net.Ranked)))
				{
					net.Until(() => Status == "gamestarted", game);
					// Answers the first question before the opponent leaves.
					game.Run(Keys(game.Get("MathGame MathGame.correctAnswer")));
					net.Type("quit");
					// The host's quit ends the game on this side with a disconnect.
					net.Until(() => Status == "disconnected", game);
					Assert.Equal("False", game.Get("MathGame MathGame.pressNextButtonTimerActive")); // the next game starts at question 1
					Assert.Equal("Your opponent disconnected\nYou win the Game!", game.Label("Panel-RequesterOK/Label"));
					Assert.Contains("int ow=1", game.Prefs);
				}
			}
		}

		[Fact]
		public void OnlineWinnerByAnswersThenStrictlyLowerTimeAndNoForfeitAfterGameOver()
		{
			using (Game game = new Game("int checkBox=0"))
			{
				game.Run("wait 0.1");
				// Each case is "answers time opponentAnswers|opponentTime": 8 in 7.7 s beats 8 in
				// 7.8 s; a tie at 7.8 s and 7 answers against 8 must leave ow at 1.
				foreach (string[] c in new[] { "8 7.7 8|7.8", "8 7.8 8|7.8", "7 1 8|30" }.Select(c => c.Split(' ')))
				{
					// round 7 is set so the next press ends the game, and the opponent's results
					// are then given directly.
					game.Run("set MathGame.playMode 3", "send MathGame setCategory plus", "set MathGame MathGame.round 7", "set MathGame MathGame.numCorrectAnswers " + c[0],
						"set MathGame MathGame.totalTime " + c[1], "send MathGame nextButtonPressed", "send MathGame okButtonPressed", "send MathGame setOpponentResults " + c[2], "wait 0.1");
					Assert.Equal("showresults", Status);
					Assert.Contains("int ow=1", game.Prefs);
				}
				game.Run("set MathGame.myOnlineGameStatus gameover");
				// After game over, the opponent leaving must not add a forfeit win.
				GameObject.Find("MathGame").SendMessage("OnPhotonPlayerDisconnected", new PhotonPlayer(2, "Guest", false));
				Assert.Contains("int ow=1", game.Prefs);
			}
		}

		[Fact]
		public void TurnBasedTwoHosts()
		{
			using (Net net = new Net("turnbased"))
			{
				// The second host makes a room named Table first.
				net.Type("wait 0.2", "send PhotonTS ConnectAndMakeRoom Table", "wait 1");
				net.Until(() => net.Log.Contains("Created Room"));
				using (Game first = new Game(scene: "turnbased"))
				{
					first.commands.realTime = true;
					// The same name fails for the in-process game, and the game list then shows
					// Table with one of two users.
					first.Run("wait 0.2", "send PhotonTS ConnectAndMakeRoom Table");
					net.Until(() => first.log.ToString().Contains("CreateRoom Failed"), first);
					first.Run("send PhotonTS getGameList");
					Assert.Contains("GameName: Table, Users: 1/2", first.log.ToString());
					PhotonNetwork.Disconnect(); // the app ends; a new start joins at random
				}
				using (Game game = new Game(scene: "turnbased"))
				{
					game.commands.realTime = true;
					// An empty name joins at random, which here is the host's room.
					game.Run("wait 0.2", "send PhotonTS ConnectAndMakeRoom \"\"");
					net.Type("wait 2");
					net.Until(() => TB.gameCommandIn == "TURNORDER", game);
					// The host is player 1 and has the first turn; this side gets ID 2, and the
					// full room is closed.
					Assert.Equal((1, false, 2, false), (TB.curPlayerTurn, TB.myTurn, PhotonTS.myID, PhotonNetwork.room.open));
					Assert.Equal("False", net.Get("PhotonTS PhotonTS.connectToOtherPlayer")); // no opponent timeout later
					// The host ends its turn, which passes the turn to player 2, this side.
					net.Type(Out("TURNOVER").Append("wait 1.5").ToArray());
					net.Until(() => TB.myTurn && TB.curPlayerTurn == 2, game);
					game.Run(Out("TURNOVER"));
					net.Type("wait 1.5");
					// Ending this side's turn hands it back to player 1 and leaves no command
					// waiting for confirmation.
					net.Until(() => TB.curPlayerTurn == 1 && TB.myConfirmID == 0, game);
					Assert.Equal("True", net.Get(R + "myTurn"));
					game.Run(Out("CHAT", "hi there").Append("wait 0.1").ToArray());
					net.Type("wait 0.5");
					Assert.Equal("CHAT", net.Get(R + "gameCommandIn"));
					// The chat text arrives with a sender prefix before ": hi there".
					Assert.EndsWith(": hi there", net.Get(R + "gameMessageIn"));
					game.Run(Out("MOVE", "e2e4").Append("wait 0.1").ToArray());
					// A sent move holds a confirm ID until the master confirms it, after which it
					// returns to 0.
					Assert.NotEqual(0, TB.myConfirmID);
					net.Type("wait 1.5");
					net.Until(() => TB.myConfirmID == 0, game);
					Assert.Equal("MOVE e2e4", net.Get(R + "gameCommandIn") + " " + net.Get(R + "gameMessageIn"));
					net.Type("quit");
					// The host quitting ends the game here, and this side then resets its state
					// and disconnects.
					net.Until(() => PhotonTS.gameOverTrigger, game);
					game.Run("wait 0.1");
					Assert.False(PhotonTS.gameStarted || PhotonNetwork.connected || TB.gameCommandIn != string.Empty);
				}
			}
		}

		[Fact]
		public void TurnBasedMasterTakesOneCommandAtATimeAndANewMasterGetsItsTurn()
		{
			// A is the master and this side; B and C are the other players.
			PhotonPlayer[] three = { new PhotonPlayer(1, "A", true), new PhotonPlayer(2, "B", false), new PhotonPlayer(3, "C", false) };
			using (Game game = new Game(scene: "turnbased"))
			{
				// Three players per room so all three fit.
				PhotonTS.maxPlayersPerRoom = 3;
				game.Run("wait 0.1");
				(PhotonTS.gamePlayers, PhotonTS.players, PhotonTS.myID, PhotonTS.isMaster, PhotonTS.gameStarted) = (three, 3, 1, true, true);
				game.Run("wait 0.1"); // the turn order goes out and the master waits for the receipts
				TB master = GameObject.Find("PhotonTS").GetComponent<TB>();
				master.GameMessageToMaster("MOVE", "b", 22, new PhotonMessageInfo(three[1]));
				// C's move arrives while B's is still being handled.
				master.GameMessageToMaster("MOVE", "c", 33, new PhotonMessageInfo(three[2]));
				game.Run("wait 7");
				// After 7 s only B's move has been applied; C's first try was not.
				Assert.Equal("MOVE b", TB.gameCommandIn + " " + TB.gameMessageIn);
				// The same message ID 33 sent again is then applied.
				master.GameMessageToMaster("MOVE", "c", 33, new PhotonMessageInfo(three[2])); // C's retry
				game.Run("wait 0.2");
				Assert.Equal("MOVE c", TB.gameCommandIn + " " + TB.gameMessageIn);
				// A leaves on its turn; B becomes master and, after 5 s with no play, the turn comes to it.
				(PhotonTS.gamePlayers, PhotonTS.players, PhotonTS.myID, PhotonTS.isMaster, TB.curPlayerTurn, TB.myTurn) = (three.Skip(1).ToArray(), 2, 2, false, 1, false);
				GameObject.Find("PhotonTS").SendMessage("OnMasterClientSwitched", three[1]);
				game.Run("wait 5.2");
				// After 5.2 s with no play, the turn passes to player 2, B.
				Assert.Equal((2, true), (TB.curPlayerTurn, TB.myTurn));
			}
		}
	}
}
