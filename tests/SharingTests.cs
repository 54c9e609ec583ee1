/*
 * Checks the sharing features: the challenge-friends panel and its SMS and email composers,
 * Facebook posting with login retries, Twitter posting, and the icon image written at start. Each
 * test starts a Game from a prefs string and reads its log and prefs. Count counts literal
 * occurrences of a text in the log, and the assertions check exact message texts and how often
 * each was logged.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	public class SharingTests
	{
		const string Scores = "int myScore0=120; int myScore1=30; int checkBox=0";

		/// <summary>
		/// Regex.Escape makes the text match literally, so characters such as "." or "?" have no
		/// special meaning.
		/// </summary>
		static int Count(Game game, string text) => Regex.Matches(game.log.ToString(), Regex.Escape(text)).Count;

		[Theory]
		[InlineData(true)]
		[InlineData(false)] // no SMS composer on the device: its button is hidden
		public void ChallengeFriendsOpensTheComposersWithTheScoreAndStoreLinks(bool sms)
		{
			using (Game game = new Game(Scores))
			{
				// The SMS flag is set before the menu opens, so the social panel is built with it.
				game.Run("set EtceteraAndroid.smsComposerAvailable " + sms, "wait 0.5", "send GUI-Controller MainMenu_Scores", "wait 1");
				Assert.Contains("panel Panel-ChallengeFriends", game.Show());
				game.Run("send GUI-Controller challengeFriends", "wait 1");
				string shown = game.Show();
				Assert.Contains("Botton-Offset/Button-Facebook", shown);
				Assert.Equal(sms, shown.Contains("Button-SMS"));
				Assert.DoesNotContain("Button-GC", shown);
				// The social panel replaces the challenge panel.
				Assert.DoesNotContain("Panel-ChallengeFriends", shown);
				game.Run("send GUI-Controller social_" + (sms ? "sms" : "email"), "wait 1");
				Assert.Contains(sms ? "SMS composer: body=I am playing 'Math Quiz'\n" : "email composer: to=, subject='Math Quiz', body=I am playing 'Math Quiz'\n", game.log.ToString());
				Assert.Contains("Try to beat my score: 150\n", game.log.ToString());
				Assert.Contains("id000000000?mt=8\nDownload for Android phones/tablets:\nhttps://play.google.com/store/apps/details?id=com.example.mathquiz", game.log.ToString());
				// After a composer opens, the social panel is closed.
				Assert.DoesNotContain("Panel-Social", game.Show());
				game.Run("send GUI-Controller challengeFriends", "wait 1", "send GUI-Controller exitButton", "wait 1");
				Assert.DoesNotContain("Panel-Social", game.Show());
				Assert.Contains("panel Panel-MainMenu", game.Show());
			}
		}

		[Fact]
		public void FacebookLogsInPostsOnceAndPostsAtOnceWithASession()
		{
			using (Game game = new Game(Scores))
			{
				game.Run("wait 0.5", "send GUI-Controller MainMenu_Scores", "send GUI-Controller challengeFriends", "send GUI-Controller social_facebook", "wait 0.5");
				// With no session, the first post logs in, publishes once, shows a success alert
				// and counts one social post.
				Assert.Contains("FacebookAndroid dialog stream.publish: link=http://pinwheelstudio.example, picture=http://pinwheelstudio.example/fb/000000000.jpg, name=Math Quiz, caption=by PinwheelStudio.example, description=Are you smarter than me? I Challenge you in 'Math Challenge'! Download here: http://mathapp.example ,My score: 150 Beat me if you can!?\n", game.log.ToString());
				Assert.Contains("alert: Facebook: You have successfully posted to Facebook. [OK]", game.log.ToString());
				Assert.Contains("int socialPostCount=1", game.Prefs);
				// Logging in alone logs the success message a second time but does not publish
				// again.
				game.Run("send FacebookTS doFacebookLogin", "wait 0.5");
				Assert.Equal(2, Count(game, "Successfully logged in to Facebook"));
				Assert.Equal(1, Count(game, "dialog stream.publish"));
				game.Run("send FacebookTS doFacebook again", "send FacebookTS reAuthFB", "wait 0.5");
				// doFacebook followed by reAuthFB opens a second login dialog and posts "again"
				// twice, bringing the post count to 3.
				Assert.Equal(2, Count(game, "login dialog"));
				Assert.Equal(2, Count(game, "description=again"));
				Assert.Contains("int socialPostCount=3", game.Prefs);
			}
		}

		[Theory]
		[InlineData("Unknown Error", null, 1)] // retried once after 1 s, then posted
		[InlineData("Unknown Error", "Unknown Error", 0)] // only one retry
		[InlineData("User cancelled", null, 0)] // other errors are not retried
		public void FacebookLoginFailureIsRetriedOnceOnUnknownError(string first, string second, int posts)
		{
			using (Game game = new Game())
			{
				// The retry comes 1 s after the failure, so after 0.9 s only one login dialog
				// exists; the second error is set before the retry runs.
				game.Run("wait 0.5", "set FacebookAndroid.loginError \"" + first + "\"", "send FacebookTS doFacebook hi", "wait 0.9");
				Assert.Equal(1, Count(game, "login dialog"));
				if (second != null) game.Run("set FacebookAndroid.loginError \"" + second + "\"");
				game.Run("wait 1.5");
				Assert.Equal(first == "Unknown Error" ? 2 : 1, Count(game, "login dialog"));
				Assert.Equal(posts, Count(game, "description=hi"));
			}
		}

		[Fact]
		public void TwitterAfterItsInitLogsInThenTweetsTheImageAndCountsIt()
		{
			using (Game game = new Game("int socialPostCount=5"))
			{
				// The request made 0.03 s after start is dropped; only the one made after
				// Twitter's init goes out.
				game.Run("wait 0.03", "send FacebookTS doTwitter early", "wait 0.5", "send FacebookTS doTwitter hello", "wait 0.5");
				Assert.DoesNotContain("early", game.log.ToString());
				Assert.Contains("TwitterAndroid tweet with a 96-byte image: hello", game.log.ToString());
				Assert.Contains("alert: Twitter: You have successfully posted to Twitter. [OK]", game.log.ToString());
				// Each successful tweet increases socialPostCount, here from 5 to 6.
				Assert.Contains("int socialPostCount=6", game.Prefs);
				// Without the image the tweet is sent as text, and no second login dialog is
				// opened.
				game.Run("set FacebookTS FacebookTS.postTwitterImage false", "send FacebookTS doTwitter again", "wait 0.5");
				Assert.Equal(1, Count(game, "TwitterAndroid login dialog"));
				Assert.Contains("TwitterAndroid tweet: again", game.log.ToString());
			}
		}

		[Fact]
		public void StartSavesTheBlankIconAsPng()
		{
			using (Game game = new Game())
			{
				game.Run("wait 0.1");
				byte[] png = File.ReadAllBytes(Path.Combine(game.data, "fbicon.png"));
				// The first 26 bytes of the file must match this fixed header exactly.
				Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 64, 0, 0, 0, 64, 8, 6 }, png.Take(26));
				MemoryStream pixels = new MemoryStream();
				// The bytes between fixed offsets at each end are inflated with ZLibStream; they
				// must give 64 * 257 bytes, every one zero.
				new ZLibStream(new MemoryStream(png, 41, png.Length - 41 - 12 - 4), CompressionMode.Decompress).CopyTo(pixels);
				Assert.Equal(64 * 257, pixels.Length);
				Assert.All(pixels.ToArray(), b => Assert.Equal(0, b));
			}
		}
	}
}
