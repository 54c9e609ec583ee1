/*
 * Drives practice games through the menus and checks the tutorial flow, answer checking, the
 * answer timer and quitting. Answer reads the question label, works out the sum and types it on
 * the numpad. Start opens the chosen category from the main menu. Each test builds its own Game
 * from a prefs string and disposes it at the end.
 */
using System.Data;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PracticeTests
	{
		const string Question = "Panel-Game/Offset-Game/Question/MathLabel";

		/// <summary>Types the answer to the question on screen with the numpad.</summary>
		internal static void Answer(Game game, int offset = 0)
		{
			// A label like "7 - 3 = " becomes "7 - 3", which DataTable.Compute evaluates to 4;
			// Convert.ToInt32 rounds a fractional quotient.
			string text = game.Label(Question).Replace(" = ", string.Empty);
			// A nonzero offset gives a wrong answer on purpose: with offset 1 the example above
			// types 5.
			int answer = System.Convert.ToInt32(new DataTable().Compute(text, null)) + offset;
			foreach (char digit in answer.ToString()) game.Run("send MathGame pressNumPad @Panel-NumPad/" + digit);
			game.Run("send MathGame checkAnswer");
		}

		/// <summary>
		/// The half-second wait comes before the menu commands.
		/// </summary>
		static void Start(Game game, string category)
		{
			game.Run("wait 0.5", "send GUI-Controller MainMenu_Play", "send GUI-Controller playMode_Practice", "send GUI-Controller setCategory_" + category);
		}

		[Fact]
		public void TutorialGameScoresLevelsUpAndTurnsHelpOff()
		{
			// pMode1 starts at 7 so the step to 8 can be checked after the game.
			using (Game game = new Game("int myScore0=100; int pMode1=7"))
			{
				Start(game, "Plus");
				Assert.Contains("before time runs out", game.Label("Panel-RequesterOK/Label"));
				// Two tutorial requesters must each be confirmed before the first question
				// appears.
				game.Run("send GUI-Controller requester_OK", "wait 1");
				Assert.Contains("using the keypad", game.Label("Panel-RequesterOK/Label"));
				game.Run("send GUI-Controller requester_OK", "wait 1");
				for (int round = 0; round < 8; round++)
				{
					Assert.Matches(@"^\d+ \+ \d+ = $", game.Label(Question));
					// Each question is answered after 0.5 s, so eight of them give the total time
					// of 4.x s checked below.
					game.Run("wait 0.5");
					Answer(game);
					Assert.Contains("You answered correct\nin ", game.Label("MathLabel2"));
					Assert.Contains("shown Panel-Game/Button-Next-Offset", game.Show());
					game.Run("send MathGame nextButtonPressed");
				}
				Assert.Contains("Score is based", game.Label("Panel-RequesterOK/Label"));
				game.Run("send GUI-Controller requester_OK", "wait 4");
				Assert.StartsWith("Results:\n8 of 8 correct.\nTotal time: 4.", game.Label("MathLabel2"));
				// The saved score must equal the score label, followed by a newline so that a
				// longer number does not match.
				Assert.Contains("int myScore0=" + game.Label("Label-myScore") + "\n", game.Prefs);
				Assert.Contains("int Rankings0=1", game.Prefs);
				Assert.Contains("int checkBox=0", game.Prefs);
				string shown = game.Show();
				Assert.Contains("shown Offset-RatingCategory/Rating1", shown);
				Assert.Contains("shown NewHighScore", shown);
				Assert.Contains("panel Panel-ChallengeFriends", shown);
				// pMode1 moves from 7 to 8 after this game.
				Assert.Contains("int pMode1=8", game.Prefs);
				Assert.Contains("EtceteraAndroid email composer", game.log.ToString());
				Assert.NotNull(GameObject.Find("HolyEffect"));
				game.Run("wait 5");
				// HolyEffect is gone after a further 5 s.
				Assert.Null(GameObject.Find("HolyEffect"));
				game.Run("send MathGame okButtonPressed", "wait 1");
				Assert.Contains("panel Panel-SelectCategory", game.Show());
				Assert.Contains("showAd Network=GameOver", game.log.ToString());
			}
		}
	
		[Fact]
		public void WrongEmptyAndLateAnswers()
		{
			using (Game game = new Game("int checkBox=0"))
			{
				Start(game, "Minus");
				string question = game.Label(Question);
				// Checking with nothing typed keeps the same question.
				game.Run("send MathGame checkAnswer");
				Assert.Equal(question, game.Label(Question));
				Answer(game, 1);
				Assert.Equal(question, game.Label(Question));
				// A wrong answer also keeps the question and turns the question background to this
				// color.
				Assert.Equal(new Color(255f, 0f, 0f), ((UISprite)GameObject.Find("Question/Sprite (Popup requester BG)").GetComponent("UISprite")).color);
				game.Run("send MathGame pressNumPad @Panel-NumPad/1", "send MathGame pressNumPad @Panel-NumPad/Button-Clear");
				Assert.Equal(question, game.Label(Question));
				// The clock ticking is not yet heard 24 s into the question, is heard by 25.1 s,
				// and stops once the time is up at 30.1 s.
				game.Run("wait 24");
				Assert.False(AudioController.IsPlaying("ClockTicking"));
				game.Run("wait 1.1");
				Assert.True(AudioController.IsPlaying("ClockTicking"));
				game.Run("wait 5");
				Assert.Equal(string.Empty, game.Label(Question));
				Assert.StartsWith("TIME IS UP!", game.Label("MathLabel2"));
				Assert.False(AudioController.IsPlaying("ClockTicking"));
				Assert.Contains("shown Panel-Game/Button-Next-Offset", game.Show());
			}
		}

		[Fact]
		public void QuitGameAsksFirst()
		{
			using (Game game = new Game("int checkBox=0"))
			{
				Start(game, "Divide");
				game.Run("send MathGame askQuitGame");
				// askQuitGame shows an alert with these two buttons; Cancel keeps the game on and
				// the stopwatch running.
				Assert.Equal(new[] { "OK", "Cancel" }, EtceteraAndroid.pendingAlertButtons);
				EtceteraAndroid.answerAlert("Cancel");
				game.Run("wait 1");
				Assert.Contains("panel Panel-Game", game.Show());
				Assert.True(Stopwatch.startClock);
				// The tutor flag is set so the test can check that OK clears it.
				game.Run("set MathGame MathGame.tutor true", "send MathGame askQuitGame");
				EtceteraAndroid.answerAlert("OK");
				game.Run("wait 1");
				Assert.Contains("panel Panel-MainMenu", game.Show());
				Assert.False(Stopwatch.startClock);
				Assert.Equal("False", game.Get("MathGame MathGame.tutor")); // the next game has no help left over
			}
		}
	}
}
