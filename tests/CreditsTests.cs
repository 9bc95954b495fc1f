/*
 * Plays the CREDITS scene in its two uses, chosen by statics set before it loads. One is the
 * opening title sequence, which ends by loading the first level. The other is the end credits
 * after an epilogue, which write endings, cars and achievements to SaveMap, report stats to the
 * online service and scroll back to MAINMENU. Flags sets every static those scenes read, so no
 * value carries over from an earlier test. Log lines are caught by swapping Host.Log, which is
 * always restored to consoleLog in finally, and PlatformInterface.Stats and UnlockedAchievements
 * show what reached the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Epic.OnlineServices.Platform;
using LanleLia.Save;
using LanleLia.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class CreditsTests
	{
		// The statics the game sets before loading CREDITS, as it sets them.
		static void Flags(bool titles, bool credits, int ending = 0, int selectedCar = -1)
		{
			TitleSequenceManager.showTitles = titles;
			Credits.showCredits = credits;
			MissionManager.selectedEnding = ending;
			MissionManager.completionTime = 0;
			MissionManager.showPostcard = true;
			MissionManager.selectedScene = 0;
			SelectCar.selectedCar = selectedCar;
			car.notGameAchievement = false;
			dialogueSystem.silentSageAchievement = false;
		}

		// The game started (its framework object logged in), then the end credits loaded as after an epilogue.
		static void StartAfterEpilogue(int ending, int selectedCar, params int[] endingsFound)
		{
			// The first load runs with credits off, so only the framework object starts and logs
			// in. The found endings are written after that and before the second load, so the
			// credits count them: endings 1 to 9 found plus ending 10 played read [10/16].
			Flags(false, false);
			World.Start("CREDITS");
			World.Run(1);
			foreach (int e in endingsFound)
				SaveMap.SetInt("ending" + e, 1);
			Flags(false, true, ending, selectedCar);
			SceneManager.LoadScene("CREDITS");
			World.Run(0.5f);
		}

		static TextMeshProUGUI Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>();

		static List<string> CaptureLog()
		{
			var lines = new List<string>();
			Host.Log = lines.Add;
			return lines;
		}

		/// <summary>
		/// Read when the class is first used, before any test swaps Host.Log, so it holds the sink
		/// to restore.
		/// </summary>
		static Action<string> consoleLog = Host.Log;

		[Fact]
		public void TitleSequenceShowsEveryEntryThenLoadsTheFirstLevel()
		{
			Flags(true, false);
			World.Start("CREDITS");
			// The level's own start is another job: the load only records what the title sequence set.
			(string, bool, int) level = default;
			Host.RegisterScene("LEVEL", () => level = ("LEVEL", MissionManager.showPostcard, MissionManager.selectedScene));
			Assert.Null(GameObject.Find("Credits"));
			var titles = UnityEngine.Object.FindObjectOfType<TitleSequenceManager>();
			// The first entry is up at 3.6 s, left-aligned with the character at x 200. Then 1.2 s
			// later the second entry is right-aligned, with the character at -200 and mirrored by
			// a negative x scale.
			World.Run(3.6f);
			Assert.Equal("event:/Music/opening_theme", titles.openingTheme.PlayingEvent);
			var text = Text("OpeningCreditsText");
			Assert.Equal("AT THE WHEEL\n<size=+18><b>Lella</b></size>", text.text);
			Assert.Equal(TextAlignmentOptions.Left, text.alignment);
			Assert.Equal(200, titles.currentChar.transform.position.x);
			Assert.Equal("bg1", titles.BG.material.GetTexture("_MainTex").name);
			Assert.InRange(titles.BG.material.color.a, 0.01f, titles.BGfade);
			World.Run(1.2f);
			Assert.Equal("RIDING ALONG\n<size=+18><b>Olga</b></size>", text.text);
			Assert.Equal(TextAlignmentOptions.Right, text.alignment);
			Assert.Equal(-200, titles.currentChar.transform.position.x);
			Assert.True(titles.currentChar.transform.localScale.x < 0);
			// After 22 s more, the theme's volume parameter is at 0, the fade-out is opaque, and
			// LEVEL has loaded with showPostcard false and selectedScene 1.
			World.Run(22);
			Assert.InRange(titles.openingTheme.GetParameter("volume"), -0.01f, 0.01f);
			Assert.Equal(1, titles.fadeOut.alpha);
			Assert.Equal(("LEVEL", false, 1), level);
		}

		[Fact]
		public void EndCreditsUnlockSaveAndScrollBackToTheMenu()
		{
			var log = CaptureLog();
			try
			{
				StartAfterEpilogue(3, -1);
			}
			finally { Host.Log = consoleLog; }
			var credits = UnityEngine.Object.FindObjectOfType<Credits>();
			// Only ending 3 has been found, so the count reads 1 of 16; ending 3 shows as C, as 10
			// shows as J and 16 as P.
			Assert.Equal("Ending C [1/16]", Text("EndingText").text);
			Assert.Equal("Press Enter to continue", Text("Background_hintLabel").text);
			Assert.Equal(1, SaveMap.GetInt("ending3", 0));
			Assert.Equal("unlocked", SaveMap.GetString("Citroen2cv", "locked"));
			Assert.Equal(2, SaveMap.GetInt("LastUsedCar", 0));
			Assert.True(SaveMap.GetBool("achievement1") && SaveMap.GetBool("achievement4") && SaveMap.GetBool("achievement24"), "achievements");
			Assert.Contains("Unlocked achievement 4", OnScreenLog.Lines);
			World.Run(0.5f);
			// Started with no exchange code: the sign-in is refused, the service gets nothing, the save keeps all.
			Assert.Contains("Error: Login error: InvalidParameters", log);
			Assert.Contains("Error: ProductUserId is null. SetStat: ENDINGS 1", log);
			Assert.Contains("Error: ProductUserId is null. UnlockAchievement: ACH_4", log);
			Assert.Contains("ending3", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
			Assert.Equal(new[] { 1, 4, 24 }, Enumerable.Range(0, 25).Where(i => credits.achievementsObj[i].activeSelf));

			World.Run(5, "button Accelerate 0.5");
			Assert.Equal("Credits", Text("Background_hintLabel").text);
			Assert.Equal("event:/Music/credits_theme", credits.creditsTheme.PlayingEvent);
			// With Accelerate held at 0.5, scrollT advances by 2.7 to 2.9 in one second.
			float slow = credits.scrollT;
			World.Run(1, "button Accelerate 0.5");
			Assert.InRange(credits.scrollT - slow, 2.7f, 2.9f);
			World.Run(4);
			Assert.InRange(credits.BGgfx.material.color.a, 0.01f, 0.3f);
			World.Run(10);
			Assert.Equal("CREDITS", SceneManager.GetActiveScene().name);
			// Without input the credits stay on after the scroll, and a full press of Accelerate
			// leaves for MAINMENU.
			World.Run(1, "button Accelerate");
			Assert.Equal("MAINMENU", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void OnlineServicesLogInAtStartAndRefuseCallsBefore()
		{
			Flags(false, true, 1, 2);
			var log = CaptureLog();
			try
			{
				// Started on its own, the credits send their stats in the frame the login starts.
				World.Start("CREDITS", launcherArgs: "-AUTH_PASSWORD=code");
				World.Run(0.5f);
			}
			finally { Host.Log = consoleLog; }
			Assert.Contains("Platform created correctly.", log);
			Assert.Contains("Error: ProductUserId is null. SetStat: ENDINGS 1", log);
			Assert.Contains("Error: ProductUserId is null. UnlockAchievement: ACH_2", log);
			// The CARS stat is refused before the login returns a ProductUserId, and nothing
			// reaches the service.
			Assert.True(log.IndexOf("Error: ProductUserId is null. SetStat: CARS 1") < log.FindIndex(l => l.StartsWith("ProductUserId retrieved: ")));
			Assert.Empty(PlatformInterface.Stats);
			Assert.Empty(PlatformInterface.UnlockedAchievements);
		}

		[Fact]
		public void TenEndingsUnlockThePoliceCarAndMakeItTheLastUsed()
		{
			StartAfterEpilogue(10, 5, 1, 2, 3, 4, 5, 6, 7, 8, 9);
			Assert.Equal("Ending J [10/16]", Text("EndingText").text);
			Assert.Equal("unlocked", SaveMap.GetString("InnocentiMini", "locked"));
			Assert.Equal("unlocked", SaveMap.GetString("Police", "locked"));
			Assert.Equal(12, SaveMap.GetInt("LastUsedCar", 0));
			Assert.True(SaveMap.GetBool("achievement18"));
			Assert.False(SaveMap.GetBool("achievement21"));
		}

		[Fact]
		public void AllEndingsAndAllCarsGiveTheirTrophies()
		{
			Flags(false, false);
			World.Start("CREDITS", launcherArgs: "-AUTH_PASSWORD=code");
			World.Run(1);
			for (int k = 0; k < 12; k++)
				SaveMap.SetString(Enum.GetName(typeof(CARS), k), "unlocked");
			for (int e = 1; e < 16; e++)
				SaveMap.SetInt("ending" + e, 1);
			Flags(false, true, 16, 12);
			SceneManager.LoadScene("CREDITS");
			World.Run(0.5f);
			Assert.Equal("Ending P [16/16]", Text("EndingText").text);
			Assert.True(SaveMap.GetBool("achievement19") && SaveMap.GetBool("achievement21"));
			// Started with an exchange code and run for 1 s, the login completes here, so every
			// stat goes to one user. Endings 1 to 15 found plus 16 played give ENDINGS 16.
			var user = PlatformInterface.Stats.Keys.Single();
			Assert.Equal(13, PlatformInterface.Stats[user]["CARS"]);
			Assert.Equal(16, PlatformInterface.Stats[user]["ENDINGS"]);
			Assert.Contains("ACH_21", PlatformInterface.UnlockedAchievements[user]);
		}
	}
}
