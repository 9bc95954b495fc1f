using System;
using System.IO;
using LanleLia.Save;
using LanleLia.Text;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The framework's rules through its own code: saving and loading progress, the dialogue's
	// choice of answers by priority and topics, and the texts' language fallbacks.
	public class FrameworkTests
	{
		static string NewTempFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "fwtest_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		// A fresh world in an empty scene, saving to a fresh folder.
		static void NewWorld()
		{
			Host.Reset();
			Host.RegisterScene("FRAMEWORK_TEST", () => { });
			Host.LoadScene("FRAMEWORK_TEST");
			Host.PersistentDataPath = NewTempFolder();
		}

		static SaveManager NewSaveManager()
		{
			NewWorld();
			Host.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			SaveManager saveManager = new GameObject("LanleLiaManager").AddComponent<SaveManager>();
			Host.Step();
			SaveMap.DeleteAll();
			return saveManager;
		}

		static void FillSave()
		{
			SaveMap.SetBool("tutorialPlayed", true);
			SaveMap.SetInt("completedEndings", 7);
			SaveMap.SetFloat("MouseSensitivity", 0.1f);
			SaveMap.SetString("Wheelspedia", "A ROAD|OLD TOWN|");
			SaveMap.SetString("note", "two lines\nwith a \\ and\r\nan end ");
			SaveMap.SetLong("big", long.MaxValue);
			SaveMap.SetString(TextManager.LanguageSaveKey, "en");
			TextManager.GetInstance().currLang = "it";
		}

		static void AssertSaveFilled()
		{
			Assert.True(SaveMap.GetBool("tutorialPlayed"));
			Assert.Equal(7, SaveMap.GetInt("completedEndings"));
			Assert.Equal(0.1f, SaveMap.GetFloat("MouseSensitivity", 1f));
			Assert.Equal("A ROAD|OLD TOWN|", SaveMap.GetString("Wheelspedia", ""));
			Assert.Equal("two lines\nwith a \\ and\r\nan end ", SaveMap.GetString("note", ""));
			// The load also sets the language from the save.
			Assert.Equal("en", TextManager.GetInstance().currLang);
		}

		[Fact]
		public void SaveThenLoadBringsEveryValueBackPlainAndEncrypted()
		{
			SaveManager saveManager = NewSaveManager();
			try
			{
				foreach (bool encrypted in new[] { false, true })
				{
					SaveMap.DeleteAll();
					FillSave();
					SaveManager.EnableEncryption(encrypted);
					saveManager.Save();
					string saved = SaveMap.Serialize();
					Assert.Contains("Slot0_Ticks", saved);
					string file = Path.Combine(Host.PersistentDataPath, encrypted ? "AdvancedPlayerPrefs.txt" : "PlayerPrefs.txt");
					Assert.True(File.Exists(file));
					Assert.Equal(encrypted, !File.ReadAllText(file).Contains("tutorialPlayed"));

					SaveMap.DeleteAll();
					saveManager.Load();
					Assert.Equal(saved, SaveMap.Serialize());
					AssertSaveFilled();
				}
			}
			finally
			{
				SaveManager.EnableEncryption(false);
			}
		}

		[Fact]
		public void LoadDropsTrailingLineEndAndDefaultsApplyToMissingKeys()
		{
			SaveManager saveManager = NewSaveManager();
			FillSave();
			string text = SaveMap.Serialize();
			File.WriteAllText(Path.Combine(Host.PersistentDataPath, "PlayerPrefs.txt"), text + "\r\n");
			SaveMap.DeleteAll();
			saveManager.Load();
			Assert.Equal(text, SaveMap.Serialize());
			AssertSaveFilled();

			// Without a default a missing key reads as false/0 and stays missing; with one it is stored.
			Assert.False(SaveMap.GetBool("reachedBracciano"));
			Assert.DoesNotContain("reachedBracciano", SaveMap.Serialize());
			Assert.True(SaveMap.GetBool("reachedBracciano", true));
			Assert.True(SaveMap.GetBool("reachedBracciano"));
		}

		const string Dialogue = @"{
	""S0"": [],
	""S1"": [
		{ ""linecode"": ""ANTI"", ""line"": ""Not now."", ""character"": ""Lella"", ""priority"": 0, ""antirequisites"": ""blocker"" },
		{ ""linecode"": ""NEEDS"", ""line"": ""Never."", ""character"": ""Lella"", ""priority"": 0, ""prerequisites"": ""neverSet"" },
		{ ""linecode"": ""LOW"", ""line"": ""About your friend..."", ""character"": ""Lella"", ""priority"": 2, ""prerequisites"": ""metFriend"", ""antirequisites"": ""friendEnd"", ""topics"": ""friendTalk"" },
		{ ""linecode"": ""MID"", ""line"": ""Nice day."", ""character"": ""Lella"", ""priority"": 3, ""antirequisites"": ""friendEnd"" },
		{ ""linecode"": ""SIL"", ""line"": ""..."", ""character"": ""Lella"", ""priority"": 5, ""topics"": ""silence"" },
		{ ""linecode"": ""HIGH"", ""line"": ""Anyway."", ""character"": ""Lella"", ""priority"": 9 },
		{ ""linecode"": ""OTHER"", ""line"": ""Hello."", ""character"": ""Olga"", ""priority"": 0 }
	]
}";

		[Fact]
		public void ResponsesFollowPriorityTopicsAndPlayedLines()
		{
			NewWorld();
			Host.StreamingAssetsPath = NewTempFolder();
			string textFolder = Path.Combine(Host.StreamingAssetsPath, "text");
			Directory.CreateDirectory(textFolder);
			// With no dialogue file the manager writes an empty one under the name it reads: the test fills that.
			UnityEngine.Object.DestroyImmediate(new GameObject("Probe").AddComponent<LinecodeManager>().gameObject);
			File.WriteAllText(Directory.GetFiles(textFolder, "*.json")[0], Dialogue);
			TopicManager topics = new GameObject("TopicManager").AddComponent<TopicManager>();
			topics.InitializeTopicManager();
			LinecodeManager lines = new GameObject("Dialogue").AddComponent<LinecodeManager>();
			lines.m_gTopicManager = topics;

			// Lowest priorities first, lines with unmet prerequisites left out, the silence in the middle.
			Assert.Equal(new[] { "ANTI", "SIL", "MID" }, lines.GetResponseLinecodes("Lella", ""));

			// A prerequisite met lets its line in; an antirequisite set keeps its line out.
			topics.SetTopicTo("metFriend", true);
			topics.SetTopicTo("blocker", true);
			Assert.Equal(new[] { "LOW", "SIL", "MID" }, lines.GetResponseLinecodes("Lella", ""));

			// A picked line sets its topics and, having antirequisites, is not offered again.
			lines.ResponsePicked("LOW");
			Assert.True(topics.GetTopicValue("friendTalk"));
			Assert.Contains("FRIENDTALK", TopicManager.m_recentTopics);
			Assert.Equal(new[] { "MID", "SIL", "HIGH" }, lines.GetResponseLinecodes("Lella", ""));

			// Fewer than three candidates and no topic limit: no filler, the silence still in the middle.
			topics.SetTopicTo("friendEnd", true);
			Assert.Equal(new[] { "HIGH", "SIL", null }, lines.GetResponseLinecodes("Lella", ""));
		}

		[Fact]
		public void TextsFallBackToEnglishThenToTheKey()
		{
			NewWorld();
			Host.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			TextManager texts = TextManager.GetInstance();
			string[] languages = texts.GetSupportedLanguages();
			Assert.Equal("English", languages[0]);

			texts.setLanguageByDisplayWord("Italiano");
			Assert.Equal("it", texts.currLang);
			Assert.Equal(Array.IndexOf(languages, "Italiano"), texts.GetCurrentLanguageIndex());
			Assert.Equal("Sì", texts.GetText("Yes"));
			Assert.False(texts.needSpecialFont());

			// A language with no text for a key gives the English one.
			texts.currLang = "fr";
			Assert.Equal("Apply", texts.GetText("Apply"));
			Assert.Equal("NO_SUCH_KEY", texts.GetText("NO_SUCH_KEY"));

			// After a load the language comes from the save, or English when it names no known language.
			SaveMap.DeleteAll();
			SaveMap.SetString(TextManager.LanguageSaveKey, "it");
			texts.FindLanguage();
			Assert.Equal("it", texts.currLang);
			SaveMap.SetString(TextManager.LanguageSaveKey, "xx");
			texts.FindLanguage();
			Assert.Equal("en", texts.currLang);
		}
	}
}
