/*
 * Drives the game from its first scene in simulated time. Boot starts SPLASH through World.Start,
 * on a save folder when one is given, and World.Run advances the clock while playing timed input
 * strings such as "@1 pad Cross". The tests read the result from Script.VisibleTexts, the active
 * scene, TextManager and SaveMap. SavedRun makes a save folder by booting once and calling the
 * game's own save, and the restart tests boot again on that folder. GameClass fields are static
 * and outlive a boot, so language and textSpeed are set back to "en" and 5 afterwards.
 */
using System.IO;
using System.Linq;
using Example;
using LanleLia.Online.Trophy;
using LanleLia.Save;
using LanleLia.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	// The start of the game: SPLASH's disclaimer, logo and loading, the save read at boot (plain and
	// encrypted), progress kept across restarts, and the user change screen.
	public class BootTests
	{
		static void Boot(string folder = null) => World.Start("SPLASH", folder);

		static string Scene => SceneManager.GetActiveScene().name;

		static bool Shows(string name) => Script.VisibleTexts().Any(t => t.name == name);

		// A first run that stores options through the game's own call, then quits.
		static string SavedRun(System.Action change, bool encrypted = false)
		{
			string folder = World.NewSaveFolder();
			Boot(folder);
			World.Run(0.1f);
			// Encryption is a static switch. It is on only around the save and turned off in
			// finally, so a change that throws still leaves later runs writing plain files.
			SaveManager.EnableEncryption(encrypted);
			try
			{
				change();
				GameClass.SaveParameters();
			}
			finally
			{
				SaveManager.EnableEncryption(false);
				GameClass.language = "en";
			}
			return folder;
		}

		[Fact]
		public void BootShowsDisclaimerThenLogoThenOpensMainMenuOnDefaults()
		{
			Boot();
			World.Run(1);
			Assert.Contains(("DisclaimerText", TextManager.GetInstance().GetText("Disclaimer")), Script.VisibleTexts());
			// At 1 s the disclaimer is up. By 4.5 s it is gone and the logo is fully faded in
			// while the scene is still SPLASH, and the menu loads before 6 s.
			World.Run(3.5f);
			Assert.False(Shows("DisclaimerText"));
			Assert.Equal(1, GameObject.Find("SantaLogo").GetComponent<CanvasGroup>().alpha);
			Assert.Equal("SPLASH", Scene);
			World.Run(1.5f);
			Assert.Equal("MAINMENU", Scene);
			Assert.Equal("en", TextManager.GetInstance().currLang);
			Assert.NotNull(GameObject.Find("LanleLiaManager"));
		}

		[Fact]
		public void CrossOrClickSkipsStraightToLoading()
		{
			foreach (string press in new[] { "pad Cross", "mouse 0" })
			{
				Boot();
				// The press comes 1 s in, during the disclaimer, and leaves only the loading text.
				// The menu then follows within 0.5 s instead of after the full 6 s.
				World.Run(1.1f, "@1 " + press);
				Assert.Equal(new[] { ("LoadingText", "Loading...") }, Script.VisibleTexts());
				World.Run(0.5f);
				Assert.Equal("MAINMENU", Scene);
			}
		}

		[Fact]
		public void ItalianSaveBootsInItalian()
		{
			string folder = SavedRun(() => GameClass.language = "it");
			Boot(folder);
			World.Run(6);
			Assert.Equal("MAINMENU", Scene);
			Assert.Equal("it", TextManager.GetInstance().currLang);
		}

		[Fact]
		public void EncryptedSaveIsRead()
		{
			string folder = SavedRun(() => GameClass.language = "it", encrypted: true);
			string file = Path.Combine(folder, "AdvancedPlayerPrefs.txt");
			Assert.DoesNotContain("language", File.ReadAllText(file));
			Assert.False(File.Exists(Path.Combine(folder, "PlayerPrefs.txt")));
			Boot(folder);
			World.Run(6);
			Assert.Equal("MAINMENU", Scene);
			Assert.Equal("it", TextManager.GetInstance().currLang);
		}

		[Fact]
		public void ProgressSurvivesRestart()
		{
			string folder = SavedRun(() =>
			{
				GameClass.textSpeed = 2;
				SaveMap.SetInt("ending3", 1);
				Object.FindObjectOfType<TrophyManager>().UnlockTrophy(3);
			});
			Boot(folder);
			World.Run(6);
			Assert.Equal("MAINMENU", Scene);
			// LoadParameters copies the options of the loaded save into GameClass before they are
			// checked.
			GameClass.LoadParameters();
			Assert.Equal(2, GameClass.textSpeed);
			Assert.Equal(1, SaveMap.GetInt("ending3"));
			Assert.True(SaveMap.GetBool("achievement3"));
			GameClass.textSpeed = 5;
		}

		[Fact]
		public void UserChangeScreenSpeaksTheLanguageAndLoadsTheSaveIntoMainMenu()
		{
			string folder = SavedRun(() => GameClass.textSpeed = 3);
			Boot(folder);
			TextManager.GetInstance().currLang = "it";
			World.Run(0.2f);
			var screen = Object.FindObjectOfType<changexboxuser>();
			Assert.Equal(("Premi", "per iniziare", "Caricamento..."),
				(screen.pressText.text, screen.toStartText.text, screen.loadingText.text));
			World.Run(0.6f, "userchange");
			Assert.Equal("MAINMENU", Scene);
			Assert.Equal(3, SaveMap.GetInt("textSpeed"));
			GameClass.textSpeed = 5;
		}
	}
}
