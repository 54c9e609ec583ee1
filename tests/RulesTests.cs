/*
 * Checks the question generator, the score, the ranking, the feedback prompts and the winner rule
 * by setting MathGame fields and calling its methods directly. Int and the game's Get read fields,
 * and Call uses reflection to invoke public parameterless methods. Each Game instance starts from
 * the prefs string it is given.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace Tests
{
	public class RulesTests
	{
		static int Int(Game game, string field) => int.Parse(game.Get("MathGame MathGame." + field));

		[Fact]
		public void QuestionsFitTheirCategoryAndLevel()
		{
			using (Game game = new Game("int checkBox=0"))
			{
				game.Run("wait 0.1");
				// The largest answer allowed for each category at levels 1 to 5; plus at level 1
				// must stay within 18.
				var most = new System.Collections.Generic.Dictionary<string, int[]>
				{
					["plus"] = new[] { 18, 108, 117, 198, 298 }, ["minus"] = new[] { 9, 99, 99, 99, 99 },
					["multiply"] = new[] { 16, 81, 171, 361, 361 }, ["divide"] = new[] { 4, 9, 14, 19, 19 }
				};
				foreach (var category in most)
				{
					for (int level = 1; level <= 5; level++)
					{
						// zeroDivideDone is reset at every level so each run of 150 questions
						// counts its own zero answers.
						game.Run("set MathGame MathGame.mathCategory " + category.Key, "set MathGame MathGame.difficultyLevel " + level, "set MathGame MathGame.zeroDivideDone false");
						int zeros = 0;
						for (int i = 0; i < 150; i++)
						{
							// i % 8 is the question index within a game of eight.
							game.Run("send MathGame makeMath " + (i % 8));
							int answer = Int(game, "correctAnswer");
							string text = game.Get("MathGame MathGame.stykkeText").Replace(" = ", string.Empty);
							// The answer stored for the question must equal the value of the
							// question text.
							Assert.Equal(answer, System.Convert.ToInt32(new DataTable().Compute(text, null)));
							Assert.InRange(answer, 0, category.Value[level - 1]);
							// Zero quotients are counted except at question index 0; levels 1 to 3
							// allow at most one, levels 4 and 5 none.
							if (category.Key == "divide" && answer == 0 && i % 8 != 0) zeros++;
						}
						Assert.InRange(zeros, 0, level < 4 ? 1 : 0);
					}
				}
				game.Run("set MathGame.playMode 1", "send MathGame setCategory multiply");
				for (int i = 0; i < 30; i++) // neighbouring questions share no operand
				{
					game.Run("send MathGame startGame");
					string[][] questions = game.Get("MathGame MathGame.stykkeTexter").Split(',').Select(t => t.Split(' ')).ToArray();
					for (int q = 1; q < questions.Length; q++)
					{
						// Tokens 0 and 2 of "a * b" are the operands, so no operand repeats in
						// consecutive questions.
						Assert.NotEqual(questions[q - 1][0], questions[q][0]);
						Assert.NotEqual(questions[q - 1][2], questions[q][2]);
					}
				}
			}
		}

		[Fact]
		public void ScoreLevelUpAndTickLength()
		{
			using (Game game = new Game("int Rankings0=1; int myScore0=100"))
			{
				game.Run("wait 0.1", "set MathGame MathGame.mathCategoryNum 0");
				// With Rankings0=1, the tick length for category 0 is 1.5 s.
				Assert.Equal(1.5f, Call(game, "setSecondsPerTick"));
				game.Run("set MathGame MathGame.secondsPerTick 1.5", "set MathGame MathGame.totalTime 36");
				// A tick of 1.5 and a time of 36 give 6000, above the saved 100, so it is a new
				// high score.
				Assert.Equal(6000, Call(game, "getScore"));
				Assert.Equal("True", game.Get("MathGame MathGame.newHighScore"));
				game.Run("set MathGame MathGame.numCorrectAnswers 8", "set MathGame MathGame.totalTime 47.9");
				// Eight correct in 47.9 s raises Rankings0 from 1 to 2; 48 s is not enough, nor is
				// 7 correct, nor is a ranking that is already 5.
				Assert.Equal(true, Call(game, "checkRanking"));
				Assert.Contains("int Rankings0=2", game.Prefs);
				game.Run("set MathGame MathGame.totalTime 48");
				Assert.Equal(false, Call(game, "checkRanking"));
				game.Run("set MathGame MathGame.totalTime 1", "set MathGame MathGame.numCorrectAnswers 7");
				Assert.Equal(false, Call(game, "checkRanking"));
				MathGame.myRankings[0] = 5;
				game.Run("set MathGame MathGame.numCorrectAnswers 8");
				Assert.Equal(false, Call(game, "checkRanking"));
			}
			using (Game game = new Game())
			{
				game.Run("wait 0.1", "set MathGame MathGame.maxScore 5000", "set MathGame MathGame.secondsPerTick 2.5", "set MathGame MathGame.totalTime 48");
				// A tick of 2.5 and 48 s give 4000, below maxScore 5000, so there is no new high
				// score; the total score is still saved.
				Assert.Equal(4000, Call(game, "getScore"));
				Assert.Equal("False", game.Get("MathGame MathGame.newHighScore"));
				Assert.Contains("int myTotalScore=4000", game.Prefs);
			}
		}

		[Fact]
		public void PromptsComeAtTheirPlayCounts()
		{
			using (Game game = new Game("int pMode1=5; int pMode2=6; int pMode3=1"))
			{
				// pMode3=1 opens the store page; at 9 another page opens; at 10 nothing is logged.
				game.Run("wait 0.1", "send MathGame doFeedback");
				Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", game.log.ToString());
				UnityEngine.PlayerPrefs.SetInt("pMode3", 9);
				game.Run("send MathGame doFeedback");
				Assert.Contains("OpenURL: https://www.example.com/", game.log.ToString());
				// This is the character length of the log, so an equal length afterwards means
				// nothing was appended.
				int lines = game.log.ToString().Length;
				UnityEngine.PlayerPrefs.SetInt("pMode3", 10);
				game.Run("send MathGame doFeedback");
				Assert.Equal(lines, game.log.ToString().Length);
			}
		}

		[Fact]
		public void WinnerOrder()
		{
			MathGame math = new MathGame();
			// Player 2 wins with more answers; with equal answers only a strictly lower time wins,
			// and a tie is not a win.
			Assert.True(math.is2BetterWinner(3, 10f, 4, 50f));
			Assert.False(math.is2BetterWinner(4, 50f, 3, 10f));
			Assert.True(math.is2BetterWinner(4, 50f, 4, 49.9f));
			Assert.False(math.is2BetterWinner(4, 50f, 4, 50f));
		}

		static object Call(Game game, string method)
		{
			object math = UnityEngine.GameObject.Find("MathGame").GetComponent("MathGame");
			// GetMethod finds public instance methods only; the result comes back boxed (float or
			// bool).
			return math.GetType().GetMethod(method).Invoke(math, null);
		}
	}
}
