/*
 * Starts the game on a 800x1280 screen with music volume and checkbox prefs, then checks the main
 * menu, the UI root height, the slider, the checkbox and the audio volume, and that myTotalScore=0
 * is written.
 */
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void StartLoadsAndAppliesPrefs()
		{
			using (Game game = new Game("float musicVol=0.2; int checkBox=0", screen: "800x1280"))
			{
				game.Run("wait 1");
				Assert.Contains("panel Panel-MainMenu", game.Show());
				Assert.Equal("960", game.Get("\"UI Root (2D)\" UIRoot.manualHeight"));
				Assert.Equal("0.2", game.Get("Slider-Music UISlider.sliderValue"));
				Assert.Equal("False", game.Get("Panel-Settings/Checkbox UICheckbox.isChecked"));
				Assert.Equal(0.2f, AudioController.categoryVolumes["Music"]);
				Assert.Contains("int myTotalScore=0", game.Prefs);
			}
		}
	}
}
