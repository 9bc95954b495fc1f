using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using LanleLia.Save;
using LanleLia.Text;
using UnityEngine;

namespace Tests
{
	/// <summary>Starts the program as the example does, on a save folder of the test's own.</summary>
	public static class World
	{
		public static string NewSaveFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "gametest_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		static readonly string[] ProcessArgs = Environment.GetCommandLineArgs();

		/// <summary>A fresh start of the program in a scene: nothing kept from an earlier run but the save folder.
		/// The launcher's parameters (-AUTH_PASSWORD=CODE) go on the command line, where the game reads them.</summary>
		public static void Start(string scene, string saveFolder = null, bool debugBuild = false, params string[] launcherArgs)
		{
			typeof(Environment).GetField("s_commandLineArgs", BindingFlags.NonPublic | BindingFlags.Static)
				.SetValue(null, ProcessArgs.Concat(launcherArgs).ToArray());
			Host.Reset();
			Host.IsDebugBuild = debugBuild;
			Host.PersistentDataPath = saveFolder ?? NewSaveFolder();
			Host.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			SaveMap.serializedInput = null;
			SaveMap.DeleteAll();
			TextManager.GetInstance().currLang = "en";
			TopicManager.m_recentTopics.Clear();
			new TopicManager().InitializeTopicManager();
			Session.Start(scene);
		}

		/// <summary>Starts LEVEL as the menu or the previous level hands it over: a story scene at a location with its challenge.</summary>
		public static MissionManager StartLevel(LOCATIONS location = LOCATIONS.Rome_l0, int scene = 1, int challenge = 1, bool debugBuild = false)
		{
			MissionManager.nextLevel = true;
			MissionManager.startLocation = location;
			MissionManager.selectedScene = scene;
			MissionManager.challenge = challenge;
			MissionManager.startFromCivitavecchia = MissionManager.startFromBracciano = false;
			MissionManager.selectedEnding = 0;
			PaletteManager.blackWhiteMode = PaletteManager._1978Mode = false;
			GameClass.scenicMode = false;
			SelectCar.selectedCar = -1;
			Start("LEVEL", debugBuild: debugBuild);
			return UnityEngine.Object.FindObjectOfType<MissionManager>();
		}

		/// <summary>Puts the player's car on a block of the main road, in the right lane, heading along the road.</summary>
		public static void PlaceOnBlock(MissionManager mm, int blockIndex)
		{
			car player = mm.rg.playerCar;
			Transform block = mm.rg.mainRoadBlocks[blockIndex].transform;
			player.transform.position = block.TransformPoint(new Vector3(0.25f, 0, 0.5f));
			player.transform.rotation = block.rotation;
			player.realDirection = player.desiredDirection = block.forward;
		}

		public static void Run(float seconds, params string[] events)
		{
			var script = new Script();
			foreach (string e in events)
				script.Add(e.StartsWith("@") ? e : "@" + (Time.time + 0.001f).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + e);
			Session.Run(seconds, script);
		}
	}
}
