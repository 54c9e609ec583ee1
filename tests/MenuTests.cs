/*
 * Walks the math scene's menus as a player would, on the simulated clock: it sends GUI-Controller
 * and MathGame messages, sets widget fields and presses keys. Each check reads back a label, the
 * panel list from Game.Show, a widget field through Game.Get or a line of the prefs file. Prefs
 * given to Game are "type key=value" parts joined by "; ", which is also how one game's saved file
 * is fed into a restart.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTests
	{
		[Fact]
		public void HotSeatGameForThreePlayers()
		{
			// Ann is preloaded as Player1 through the prefs.
			using (Game game = new Game("int checkBox=0; string Player1=Ann"))
			{
				game.Run("wait 0.5", "send GUI-Controller MainMenu_Play", "send GUI-Controller playMode_Local");
				Assert.Equal("Ann", game.Label("Panel-PlayerNames/Input-Player1/Offset/Label"));
				Assert.DoesNotContain("Input-Player3", game.Show());
				// Deleting once and adding twice ends with three players, saved as Players=3, and
				// leaves the add/delete row at a y of 0.
				game.Run("send GUI-Controller delPlayer_button", "send GUI-Controller addPlayer_button", "send GUI-Controller addPlayer_button");
				Assert.Equal("0", game.Get("AddDeleteOffset Transform.localPosition").Split(',')[1].Trim());
				Assert.Contains("int Players=3", game.Prefs);
				// Selecting the second input moves its outer glow to y 0 and animates its alpha,
				// so two reads taken 0.5 s apart differ.
				game.Run("set Input-Player2 UIInput.selected true", "wait 0.2");
				Assert.Equal("0", game.Get("Input-Player2/Offset/\"SlicedSprite (Glow - Outer)\" Transform.localPosition").Split(',')[1].Trim());
				float alpha = ((UISlicedSprite)GameObject.Find("Input-Player2/Offset/SlicedSprite (Glow - Outer)").GetComponent("UISlicedSprite")).color.a;
				game.Run("wait 0.5");
				Assert.NotEqual(alpha, ((UISlicedSprite)GameObject.Find("Input-Player2/Offset/SlicedSprite (Glow - Outer)").GetComponent("UISlicedSprite")).color.a);
				// Bob is written straight into the label text, which OK then saves as Player2.
				game.Run("set Input-Player2 UIInput.selected false", "set Panel-PlayerNames/Input-Player2/Offset/Label UILabel.text Bob");
				game.Run("send GUI-Controller setPlayerNames_OK", "send GUI-Controller setCategory_Multiply");
				Assert.Contains("string Player2=Bob", game.Prefs);
				string[] names = { "Ann", "Bob", "Player 3" };
				string first = null;
				// Each of the three turns shows the ready requester with the player's name and
				// starts from the same first question. Bob answers all eight rounds and Player 3
				// only the first; Ann answers none and waits 31 simulated seconds each round. This
				// gives the ranking checked below: Bob, Player 3, Ann.
				for (int player = 0; player < 3; player++)
				{
					Assert.Equal(names[player] + ", its your turn!\nAre you ready?", game.Label("Panel-RequesterOK/Label"));
					game.Run("send GUI-Controller requester_OK", "wait 0.5");
					first = first ?? game.Label("Panel-Game/Offset-Game/Question/MathLabel");
					Assert.Equal(first, game.Label("Panel-Game/Offset-Game/Question/MathLabel"));
					for (int round = 0; round < 8; round++)
					{
						if (player == 1 || (player == 2 && round == 0)) PracticeTests.Answer(game);
						else game.Run("wait 31");
						game.Run("send MathGame nextButtonPressed");
					}
					game.Run("wait 2", "send MathGame okButtonPressed");
				}
				game.Run("wait 2");
				Assert.Contains("panel Panel-MultiplayResults", game.Show());
				Assert.Equal("1. Bob", game.Label("Panel-MultiplayResults/Winner1/Label-Name"));
				Assert.Equal("2. Player 3", game.Label("Panel-MultiplayResults/Winner2/Label-Name"));
				Assert.Equal("3. Ann", game.Label("Panel-MultiplayResults/Winner3/Label-Name"));
				// With three players no fourth results row is shown.
				Assert.DoesNotContain("Winner4", game.Show());
				game.Run("send GUI-Controller exitMultiplayResults");
				Assert.Contains("panel Panel-PlayMode", game.Show());
			}
		}
	
		[Fact]
		public void SettingsApplyCancelAndRestart()
		{
			string data;
			using (Game game = new Game())
			{
				game.Run("wait 0.5", "send GUI-Controller MainMenu_Settings", "set Slider-Music UISlider.sliderValue 0.3", "set Slider-Sfx UISlider.sliderValue 0.4",
					"set Panel-Settings/Checkbox UICheckbox.isChecked false", "send GUI-Controller settings_Apply");
				Assert.Contains("panel Panel-MainMenu", game.Show());
				// The effects slider's 0.4 reaches both the audio category and NGUI's sound
				// volume. The prefs get musicVol and sfxVol on adjacent lines and checkBox as 0.
				Assert.Equal(0.4f, AudioController.categoryVolumes["SFX"]);
				Assert.Equal(0.4f, NGUITools.soundVolume);
				Assert.Contains("float musicVol=0.3\nfloat sfxVol=0.4", game.Prefs);
				Assert.Contains("int checkBox=0", game.Prefs);
				// Changes followed by Cancel are undone: the slider reads 0.3 and the checkbox
				// False again, the values last applied.
				game.Run("send GUI-Controller MainMenu_Settings", "set Slider-Music UISlider.sliderValue 0.9", "set Panel-Settings/Checkbox UICheckbox.isChecked true", "send GUI-Controller settings_Cancel");
				Assert.Equal("0.3", game.Get("Slider-Music UISlider.sliderValue"));
				Assert.Equal("False", game.Get("Panel-Settings/Checkbox UICheckbox.isChecked"));
				Assert.Contains("panel Panel-MainMenu", game.Show());
				// Read before Dispose deletes the data folder.
				data = game.Prefs;
			}
			// The saved lines joined by "; " are split back into lines by Game, so this start
			// reads the first game's prefs.
			using (Game game = new Game(data.Replace("\n", "; ")))
			{
				game.Run("wait 0.5");
				Assert.Equal("0.4", game.Get("Slider-Sfx UISlider.sliderValue"));
				Assert.Equal("False", game.Get("Panel-Settings/Checkbox UICheckbox.isChecked"));
			}
		}

		[Fact]
		public void HighScoresShowRatingsScoreAndWins()
		{
			// Rankings1=3 shows on the Minus row as "Smart" with sprite Rating3, and Rankings3=5
			// shows on the Divide row as "Genius". The Plus row, with no matching key here, shows
			// "No rating". myScore1 and myScore3 add up to the total of 1000, and ow=2 shows as
			// two online wins.
			using (Game game = new Game("int Rankings1=3; int Rankings3=5; int myScore1=700; int myScore3=300; int ow=2"))
			{
				game.Run("wait 0.5", "send GUI-Controller MainMenu_Scores", "wait 1");
				string shown = game.Show();
				Assert.Contains("label Panel-HighScores/Rating-Plus/Label-NoRating: No rating", shown);
				Assert.Contains("label Panel-HighScores/Rating-Minus/Label-Rating: Smart", shown);
				Assert.Contains("shown Panel-HighScores/Rating-Minus/Sprite (Rating3)", shown);
				Assert.Contains("label Panel-HighScores/Rating-Divide/Label-Rating: Genius", shown);
				Assert.Contains("label Panel-HighScores/Label-myTotalScore: 1000", shown);
				Assert.Contains("label Panel-HighScores/OnlineRating/Label: ONLINE  WINS: 2", shown);
				Assert.Contains("panel Panel-ChallengeFriends", shown);
				game.Run("send GUI-Controller exitButton", "wait 1");
				shown = game.Show();
				Assert.Contains("panel Panel-MainMenu", shown);
				Assert.DoesNotContain("Panel-HighScores", shown);
				Assert.DoesNotContain("Panel-ChallengeFriends", shown);
			}
			// With empty prefs the ChallengeFriends panel does not open on the score screen.
			using (Game game = new Game())
			{
				game.Run("wait 0.5", "send GUI-Controller MainMenu_Scores", "wait 1");
				Assert.DoesNotContain("Panel-ChallengeFriends", game.Show());
			}
		}

		[Fact]
		public void MenusBackAndExit()
		{
			using (Game game = new Game())
			{
				game.Run("wait 0.5", "send GUI-Controller MainMenu_Info");
				Assert.Contains("shown Button-Exit-Offset", game.Show());
				// Escape with a wait returns from Info to the main menu. Below, it also steps back
				// from Local and from Practice to the play-mode panel, and from there to the main
				// menu.
				game.Run("key Escape", "wait 0.1");
				Assert.Contains("panel Panel-MainMenu", game.Show());
				game.Run("send GUI-Controller MainMenu_More");
				// More is checked only through the logged OpenURL call.
				Assert.Contains("Application.OpenURL: ", game.log.ToString());
				game.Run("send GUI-Controller MainMenu_Play", "send GUI-Controller playMode_Local", "key Escape", "wait 0.1");
				Assert.Contains("panel Panel-PlayMode", game.Show());
				game.Run("send GUI-Controller playMode_Practice", "key Escape", "wait 0.1");
				Assert.Contains("panel Panel-PlayMode", game.Show());
				game.Run("key Escape", "wait 0.1");
				Assert.Contains("panel Panel-MainMenu", game.Show());
				// Execute gives false for the exit message, and Engine.quitting is set.
				Assert.False(game.commands.Execute("send GUI-Controller MainMenu_Exit"));
				Assert.True(Engine.quitting);
			}
		}

		[Fact]
		public void RequestersRunTheirCallbackOnce()
		{
			using (Game game = new Game("int checkBox=0"))
			{
				// requesterObject and requesterFunc are set by hand, so OK on the requester sends
				// MainMenu_Settings to GUI-Controller and the settings panel opens.
				game.Run("wait 0.5", "set GUI_Controller.requesterObject GUI-Controller", "set GUI_Controller.requesterFunc MainMenu_Settings",
					"send GUI-Controller showRequesterOK Hello", "send GUI-Controller requester_OK", "wait 0.5");
				Assert.Contains("panel Panel-Settings", game.Show());
				Assert.DoesNotContain("Panel-RequesterOK", game.Show());
				// A second requester and OK leave the settings panel shown.
				game.Run("send GUI-Controller showRequesterOK Again", "send GUI-Controller requester_OK", "wait 0.5");
				Assert.Contains("panel Panel-Settings", game.Show());
				game.Run("send GUI-Controller showRequesterOkCancel Sure?");
				Assert.Contains("label Panel-RequesterOKCancel/Label: Sure?", game.Show());
				// Cancel closes the OK/Cancel requester. The timeout requester then shows its text
				// and, after 1 s, stands at a y scale of 1.
				game.Run("send GUI-Controller requester_Cancel", "send GUI-Controller timeoutRequester Too slow", "wait 1");
				Assert.DoesNotContain("Panel-RequesterOKCancel", game.Show());
				Assert.Contains("label Panel-timeoutRequester/Label: Too slow", game.Show());
				Assert.Equal("1", game.Get("Panel-timeoutRequester Transform.localScale").Split(',')[1].Trim());
				((GUI_Controller)GameObject.Find("GUI-Controller").GetComponent("GUI_Controller")).showRequester2Choice("Pick", "A", "B", "f");
				// The two-choice requester, opened on the component directly, labels its second
				// button with the second choice, and pressing that button closes it.
				Assert.Contains("label Panel-Requester2Choice/Button2/Label: B", game.Show());
				game.Run("send GUI-Controller requester_ChoiceBtn2");
				Assert.DoesNotContain("Panel-Requester2Choice", game.Show());
			}
		}
	}
}
