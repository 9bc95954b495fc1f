/*
 * Plays the main menu as a player would and checks the game state behind it. Play turns relative
 * input strings into the absolute "@T" events that World.Run takes. The tests then read the shown
 * panels from CanvasGroup alpha, the selection from the EventSystem, volumes from the FMOD buses
 * and the options from PlayerPrefs.txt in a save folder. StartWithSave writes a save in one run
 * and then boots SPLASH on it, as a restart would, so the menu opens on that save.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using LanleLia.Save;
using LanleLia.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class MainMenuTests
	{
		static MainMenuManager Menu => UnityEngine.Object.FindObjectOfType<MainMenuManager>();
		static string Selected => EventSystem.current.currentSelectedGameObject?.name;
		static bool Shown(CanvasGroup group) => group.alpha > 0.5f;

		// Runs the game for that long; events are "verb args", one every 0.2 s from now (a key is held 0.1 s),
		// or "@T verb args" with T counted from now.
		static void Play(float seconds, params string[] events)
		{
			int step = 0;
			World.Run(seconds, events.Select(e =>
			{
				// Each unprefixed event takes the next 0.2 s slot, starting 0.1 s in. With
				// Time.time at 5, "key DownArrow" then "key Return" become "@5.1 key DownArrow"
				// and "@5.3 key Return". Events starting with "@" keep their own offset and use no
				// slot. ToArray runs the conversion before World.Run, so every offset counts from
				// the same Time.time.
				float at = e.StartsWith("@") ? float.Parse(e.Substring(1, e.IndexOf(' ') - 1), CultureInfo.InvariantCulture) : 0.1f + 0.2f * step++;
				string verb = e.StartsWith("@") ? e.Substring(e.IndexOf(' ') + 1) : e;
				return "@" + (Time.time + at).ToString(CultureInfo.InvariantCulture) + " " + verb;
			}).ToArray());
		}

		// A save left by an earlier run of the game, then a fresh start: the splash loads it and opens the menu.
		static string StartWithSave(Action write)
		{
			string folder = World.NewSaveFolder();
			World.Start("MAINMENU", folder);
			World.Run(0.1f);
			write();
			// SaveManager.Save on LanleLiaManager writes SaveMap to the folder. The second start
			// goes through SPLASH, which reads it back, and 6 s covers the splash up to the menu.
			GameObject.Find("LanleLiaManager").GetComponent<SaveManager>().Save();
			World.Start("SPLASH", folder);
			World.Run(6);
			Assert.Equal("MAINMENU", SceneManager.GetActiveScene().name);
			return folder;
		}

		static float BusVolume(string path)
		{
			FMODUnity.RuntimeManager.StudioSystem.getBus(path, out FMOD.Studio.Bus bus);
			bus.getVolume(out float volume);
			return volume;
		}

		[Fact]
		public void NavigationOpensPanelsWithKeyboardAndPadWordingAndExitQuitsOnYes()
		{
			World.Start("MAINMENU");
			Play(1, "key DownArrow", "key Return", "key LeftArrow");
			MainMenuManager mm = Menu;
			Assert.True(Shown(mm.HowToPlay_canvasGroup));
			Assert.Contains("Page 3 of 3", mm.HowToPlay_pageButtonText.text); // page 1 wrapped back to 3
			Assert.Equal("Choose what to say with Up Arrow and Down Arrow", mm.HowToPlay_instructionTitleText.text);
			Assert.Equal("Press Enter to confirm", mm.Background_hintLabel.text);

			Play(1, "pad RightArrow", "pad RightArrow"); // the wording follows from the press after the switch
			Assert.Contains("<sprite name=\"XBONE_", mm.HowToPlay_instructionTitleText.text);
			Assert.Contains("XBONE_Cross", mm.Background_hintLabel.text);

			// Circle leaves How to Play, and two downs and Return open the credits. They start at
			// the top (1) and scroll down, so after 3 s the position is just below 1.
			Play(3, "pad Circle", "key DownArrow", "key DownArrow", "key Return");
			Assert.True(Shown(mm.Credits_canvasGroup) && !Shown(mm.HowToPlay_canvasGroup));
			Assert.InRange(mm.Credits_scrollRect.verticalNormalizedPosition, 0.97f, 0.99f);

			// The first Escape leaves the credits and the second opens the exit confirmation.
			// Return on its first choice closes it without quitting, while Down then Return picks
			// the one that quits.
			Play(1, "key Escape", "key Escape", "key Return");
			Assert.True(Shown(mm.MainMenu_canvasGroup) && !Shown(mm.ConfirmExit_canvasGroup));
			Assert.False(Host.QuitRequested);
			Play(1, "key Escape", "key DownArrow", "key Return");
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void OptionsReachTheBusesAreStoredOnLeavingComeBackOnAFreshStartAndEraseRestoresTheDefaults()
		{
			string folder = World.NewSaveFolder();
			World.Start("MAINMENU", folder);
			// Three downs and Return open Options, and RightArrow there switches the language, so
			// the main menu text turns Italian.
			Play(1.5f, "key DownArrow", "key DownArrow", "key DownArrow", "key Return", "key RightArrow");
			MainMenuManager mm = Menu;
			Assert.Equal("Nuova partita", mm.MainMenu_newGameButtonText.text);
			// A click on a value cell changes it (5 wraps to 0) and gives the arrows back to its row.
			Play(2, "key DownArrow", "click Button_MusicVolumeValue", "key RightArrow", "key RightArrow", "key RightArrow", "key DownArrow", "key LeftArrow");
			Assert.Equal("Italiano", mm.Options_languageValueButtonText.text);
			Assert.Equal(new[] { "English", "Italiano" }, TextManager.GetInstance().GetSupportedLanguages()); // only the languages played in full
			// Music: 5 wraps to 0 on the click and three rights make 3, so the bus gets 3 / 5 =
			// 0.6. SFX: one left from 5 gives 4, so the bus gets 0.8.
			Assert.Equal(0.6f, BusVolume("bus:/MUSIC"), 3);
			Assert.Equal(0.8f, BusVolume("bus:/SFX"), 3);
			Play(1, "key Escape");
			Assert.True(Shown(mm.MainMenu_canvasGroup));
			// Leaving Options writes the save, whose entries are a type letter, key and value
			// separated by |, such as s for language and i for musicVolume.
			Assert.Contains("s|language|it", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.txt")));

			World.Start("SPLASH", folder);
			World.Run(6);
			mm = Menu;
			Assert.Equal("Nuova partita", mm.MainMenu_newGameButtonText.text);
			Assert.Equal(3, GameClass.musicVolume);
			Assert.Equal(0.6f, BusVolume("bus:/MUSIC"), 3);

			// Ten downs from the first row of Options reach the erase entry, Return opens it, and
			// Down then Return confirm. musicVolume goes back to 5 (bus 1), while the language
			// stays.
			Play(4, new[] { "key DownArrow", "key DownArrow", "key DownArrow", "key Return" }
				.Concat(Enumerable.Repeat("key DownArrow", 10)).Concat(new[] { "key Return", "key DownArrow", "key Return" }).ToArray());
			Assert.True(Shown(mm.Options_canvasGroup));
			string save = File.ReadAllText(Path.Combine(folder, "PlayerPrefs.txt"));
			Assert.Contains("s|language|it", save); // the language in use is kept
			Assert.Contains("i|musicVolume|5", save);
			Assert.Equal(1f, BusVolume("bus:/MUSIC"), 3);
		}

		[Fact]
		public void ExtrasUnlockByEndingsSetTheModesAndTheMapZoomsPansAndExits()
		{
			World.Start("MAINMENU");
			World.Run(0.1f);
			// On a fresh save the Extras button is off. StartWithSave then sets 4 completed
			// endings, which open the map but not the scenic mode.
			Assert.False(Menu.MainMenu_extraButtonText.transform.parent.GetComponent<Button>().interactable);

			StartWithSave(() => SaveMap.SetInt("completedEndings", 4));
			MainMenuManager mm = Menu;
			Assert.True(mm.Extra_MapButtonText.transform.parent.GetComponent<Button>().interactable);
			Assert.False(mm.Extra_ScenicModeButtonText.transform.parent.GetComponent<Button>().interactable);
			// Four downs and Return open Extras, and Return turns black and white on. Two downs
			// and Return then open the map, which hides Extras and shows its hint.
			Play(2, "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key Return",
				"key Return", "key DownArrow", "key DownArrow", "key Return");
			Assert.True(PaletteManager.blackWhiteMode);
			Assert.Equal("Black and white: Yes", mm.Extra_blackWhiteButtonText.text);
			Assert.True(mm.Extra_MapHintImage.enabled && !Shown(mm.Extra_canvasGroup));

			// LeftControl zooms to 2x, and LeftArrow, pressed 1 s in, pans until the bound of that
			// zoom at x 600.
			Play(6, "key LeftControl", "@1 key LeftArrow 4.5");
			Transform map = mm.Background_image.transform;
			Assert.Equal(2, map.localScale.x, 3);
			Assert.Equal(600, map.localPosition.x, 1); // panned left up to the bound of zoom level 1
			Play(1, "key Escape");
			Assert.True(Shown(mm.Extra_canvasGroup) && !mm.Extra_MapHintImage.enabled);
			Assert.Equal("Button_Map", Selected);
		}

		[Fact]
		public void NewGameChoosesAnUnlockedCarItsColourAndAStartPointAndLoadsTheLevel()
		{
			StartWithSave(() =>
			{
				SaveMap.SetBool("tutorialPlayed", true);
				SaveMap.SetBool("reachedCivitavecchia", true);
				SaveMap.SetString("Taxi", "unlocked");
			});
			MainMenuManager mm = Menu;
			Assert.False(mm.StartGame_StartFromBraccianoToggle.gameObject.activeSelf);
			// Each key has its own offset. RightArrow at 1 s moves from the default car to the
			// unlocked Taxi, the colour index ends at 1, and Escape at 3 s leaves the choice with
			// Button_StartGame selected.
			Play(4, "@0.1 key Return", "@0.5 key Return", "@1 key RightArrow", "@2.5 key UpArrow", "@3 key Escape");
			Assert.Equal((int)CARS.Taxi, SelectCar.selectedCar);
			Assert.Equal(1, SelectCar.colorIndex);
			Assert.Equal("Every car drives a little differently, so take your time.", mm.StartGame_dialogueTutorial.text);
			Assert.Equal("Button_StartGame", Selected);

			Play(1, "key UpArrow", "key Return");
			Assert.True(mm.StartGame_StartFromCivToggle.isOn);
			Assert.Equal("Button_StartGame", Selected);
			Play(1.5f, "key Return");
			Assert.Equal("LEVEL", SceneManager.GetActiveScene().name);
			Assert.Equal((int)CARS.Taxi, SelectCar.selectedCar);
			Assert.Equal(1, MissionManager.selectedScene);
			Assert.True(MissionManager.startFromCivitavecchia && !MissionManager.startFromBracciano && MissionManager.showPostcard);
			Assert.Equal(CARS.Taxi, UnityEngine.Object.FindObjectOfType<car>().selectedCar); // shown during the jump
			Play(10); // the jump plays the end of scene 1 and reloads at the start point
			// After the reload the start location is Civitavecchia_l1 and selectedScene has moved
			// from 1 to 2. The level's player car is still the Taxi.
			Assert.Equal((LOCATIONS.Civitavecchia_l1, 2), (MissionManager.startLocation, MissionManager.selectedScene));
			Assert.Equal(CARS.Taxi, UnityEngine.Object.FindObjectOfType<MissionManager>().rg.playerCar.selectedCar);
		}

		[Fact]
		public void WheelspediaShowsTheUnlockedEntriesByCategoryAndATopicSetInPlayUnlocksAndSaves()
		{
			string folder = StartWithSave(() =>
			{
				SaveMap.SetInt("completedEndings", 2);
				SaveMap.SetString("language", "it");
				SaveMap.SetString("Wheelspedia", "ROME");
			});
			Wheelspedia wiki = GameObject.Find("Wheelspedia").GetComponent<Wheelspedia>();
			// A topic set in play unlocks OLGA at once: the popup shows its title and the save
			// file already holds it before any menu is left. The popup is gone 5.2 s later.
			new TopicManager().SetTopicTo("olga", true);
			Assert.True(wiki.popup.activeSelf);
			Assert.Equal("Olga", wiki.popupText.text);
			Assert.Contains("OLGA", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.txt")));
			Play(5.2f);
			Assert.False(wiki.popup.activeSelf);

			Play(2, "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key Return",
				"key DownArrow", "key Return"); // the locked extras are skipped
			Assert.True(wiki.content.gameObject.activeSelf);
			Assert.Equal("Una ragazza incontrata all'uscita da Roma. Fa insieme il primo tratto del viaggio.", wiki.definition.text); // opens on the newest
			Assert.Equal(new[] { "Olga", "Roma" }, wiki.titleScrollView.content.Cast<Transform>()
				.Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<TMPro.TMP_Text>().text).OrderBy(s => s));
			Play(1.2f, "key UpArrow", "key UpArrow", "key Return", "key DownArrow", "key DownArrow"); // Places, then its title
			Assert.Equal("La capitale d'Italia, sul Tevere. Il viaggio parte dalla sua periferia.", wiki.definition.text);
			Assert.Single(wiki.titleScrollView.content.Cast<Transform>(), t => t.gameObject.activeSelf);
			Play(0.5f, "click People", "click 1"); // a click selects what it presses: People, then Olga's title
			Assert.Equal("Una ragazza incontrata all'uscita da Roma. Fa insieme il primo tratto del viaggio.", wiki.definition.text);

			Play(1, "key Escape");
			Assert.False(wiki.content.gameObject.activeSelf);
			Assert.Equal("Button_Wheelspedia", Selected);
			Assert.True(Menu.Extra_canvasGroup.interactable);
			// Its close actions ran once: a later hide (the debug panel's) leaves the closed extras as they are.
			Play(1, "key Escape");
			Assert.True(Shown(Menu.MainMenu_canvasGroup) && !Menu.Extra_canvasGroup.interactable);
			wiki.BackToMenu();
			Assert.False(Menu.Extra_canvasGroup.interactable);
		}

		[Fact]
		public void GameClassOptionsSurviveSaveAndLoadAndDeleteAllGivesTheDefaults()
		{
			string folder = World.NewSaveFolder();
			World.Start("MAINMENU", folder);
			World.Run(0.1f);
			GameClass.musicVolume = 2;
			GameClass.language = "it";
			GameClass.resolution = new Resolution { width = 1280, height = 720 };
			GameClass.vsync = true;
			GameClass.startFrom = 2;
			GameClass.lastUsedCar = 11;
			GameClass.SaveParameters();

			// Starting MAINMENU directly does not read the save, so musicVolume stays at 5 until
			// SaveManager.Load and LoadParameters run.
			World.Start("MAINMENU", folder);
			World.Run(0.1f);
			Assert.Equal(5, GameClass.musicVolume);
			GameObject.Find("LanleLiaManager").GetComponent<SaveManager>().Load();
			GameClass.LoadParameters();
			Assert.Equal((2, "it", 1280, 720, true, 2, 11), (GameClass.musicVolume, GameClass.language, GameClass.resolution.width,
				GameClass.resolution.height, GameClass.vsync, GameClass.startFrom, GameClass.lastUsedCar));

			// DeleteAll empties SaveMap, so LoadParameters falls back to every default. That is
			// volume and textSpeed 5, English, width 0, textSize 0, no vsync, StartFrom.None, last
			// car 2 and quality 1.
			SaveMap.DeleteAll();
			GameClass.LoadParameters();
			Assert.Equal((5, 5, "en", 0, 0, false, (int)StartFrom.None, 2, 1), (GameClass.musicVolume, GameClass.textSpeed, GameClass.language,
				GameClass.resolution.width, GameClass.textSize, GameClass.vsync, GameClass.startFrom, GameClass.lastUsedCar, GameClass.quality));
		}

		[Fact]
		public void SelectCarSkipsLockedCars()
		{
			World.Start("MAINMENU");
			World.Run(0.1f);
			SelectCar picker = Menu.StartGame_selectCar;
			SaveMap.SetString("Fiat127", "unlocked");
			SaveMap.SetString("Taxi", "unlocked");
			// GenerateCars rebuilds the list from the save after the two unlocks, and asking for
			// LotusEsprit leaves selectedCar at 2.
			picker.GenerateCars();
			picker.SetSelecterCar((int)CARS.LotusEsprit);
			Assert.Equal(2, SelectCar.selectedCar);
			picker.active = true;
			// ChangeSelection is a coroutine, so each move needs its 1.2 s of play. A step of 1
			// passes the locked cars to reach Taxi, and a further step to the right is refused
			// there.
			picker.StartCoroutine(picker.ChangeSelection(1, new GameObject("panel")));
			World.Run(1.2f);
			Assert.Equal((int)CARS.Taxi, SelectCar.selectedCar);
			Assert.False(picker.CanChangeSelection(1));
			picker.StartCoroutine(picker.ChangeSelection(-1, new GameObject("panel")));
			World.Run(1.2f);
			Assert.Equal(2, SelectCar.selectedCar);
			Assert.True(picker.CanChangeSelection(-1));
		}

		[Fact]
		public void AMoveButtonWithoutALayoutGroupShowsItsArrowsOnlyWhileSelected()
		{
			World.Start("MAINMENU");
			World.Run(0.1f);
			GameObject plain = Example.Build.Ui("Button_Plain", Menu.MainMenu_canvasGroup.transform, typeof(Image), typeof(Button), typeof(ButtonSelector));
			plain.GetComponent<ButtonSelector>().moveButton = true;
			TMPro.TextMeshProUGUI text = Example.Build.Text("Text", plain.transform, "Plain");
			var log = new System.Collections.Generic.List<string>();
			Action<string> console = Host.Log;
			Host.Log = log.Add;
			try
			{
				EventSystem.current.SetSelectedGameObject(plain);
				World.Run(0.1f);
				// While the button is selected, its label gets the arrows with two spaces on each
				// side. Selecting Button_NewGame puts back the plain text.
				Assert.Equal("<  Plain  >", text.text);
				EventSystem.current.SetSelectedGameObject(GameObject.Find("Button_NewGame"));
				World.Run(0.1f);
			}
			finally { Host.Log = console; }
			Assert.Equal("Plain", text.text);
			Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
		}
	}
}
