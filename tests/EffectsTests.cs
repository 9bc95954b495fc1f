using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using LanleLia.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	// Capture, in-game options, audio buses, image effects and settings through the game's own code.
	public class EffectsTests
	{
		// Runs with the documents folder (where the capture writes; the example host points it at the home
		// folder, as the engine's player has it) at a fresh folder, which it gives to the test.
		static void WithHome(Action<string> test)
		{
			string old = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR"), home = World.NewSaveFolder();
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", home);
			try { test(home); }
			finally { Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", old); Directory.Delete(home, true); }
		}

		static void StartLevel() => World.StartLevel();

		static (int width, int height, byte colourType) Png(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, b[..4]);
			return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23], b[25]);
		}

		static Bus Bus(string path)
		{
			FMODUnity.RuntimeManager.StudioSystem.getBus(path, out Bus bus);
			return bus;
		}

		[Fact]
		public void Capture_ScreenshotTakeAndCameraShotWriteFramesIntoTheHomeFolder() => WithHome(docs =>
		{
			World.Start("SPLASH");
			World.Run(0.4f, "@0.1 key C", "@0.2 key K", "@0.3 key R");
			Assert.Equal(60, Time.captureFramerate);
			World.Run(0.2f, "@0.5 key R");
			Assert.Equal(0, Time.captureFramerate);

			Assert.Equal((1920, 1080, (byte)2), Png(Path.Combine(docs, "ValroNex1.png")));
			Assert.Equal((1920, 1080, (byte)2), Png(Directory.GetFiles(docs, "WOAscreen_1920x1080_*.png").Single()));
			Assert.Equal(1, PlayerPrefs.GetInt("take"));
			string[] frames = Directory.GetFiles(Path.Combine(docs, "ValroNex_TRAILER1"), "* shotValroNex_take1.png");
			Assert.InRange(frames.Length, 11, 13);
			Assert.Equal((1920, 1080, (byte)2), Png(frames[0]));

			World.Start("SPLASH", Application.persistentDataPath);   // a fresh start on the same save: the next take
			World.Run(0.3f, "@0.1 key R");
			Assert.NotEmpty(Directory.GetFiles(Path.Combine(docs, "ValroNex_TRAILER2"), "* shotValroNex_take2.png"));
		});

		[Fact]
		public void Options_SensitivityGoesToTheSaveAndTheCar_MuteCarriesOn_DeleteErases_KuwaharaOffAboveLevel1()
		{
			try
			{
				StartLevel();
				World.Run(0.1f);
				Options options = UnityEngine.Object.FindObjectOfType<Options>();
				Assert.Equal(1f, options.sensitivitySlider.value);
				Assert.True(options.kuwahara.enabled);
				// The player clicks the slider, then moves it a step (a tenth of 0.1..3) right twice by key and once by pad.
				World.Run(0.9f, "key M", "@0.2 click MouseSensitivity", "@0.4 key RightArrow", "@0.6 key RightArrow", "@0.8 pad RightArrow");
				float saved = SaveMap.GetFloat("MouseSensitivity", 1);
				Assert.Equal(1.87, saved, 4);
				Assert.True(AudioListener.pause);

				QualitySettings.SetQualityLevel(2);   // as the main menu's options apply it
				SceneManager.LoadScene("LEVEL");
				World.Run(0.1f);
				options = UnityEngine.Object.FindObjectOfType<Options>();
				Assert.Equal(saved, options.sensitivitySlider.value);
				var steering = typeof(car).GetField("mouseSensitivity", BindingFlags.Instance | BindingFlags.NonPublic);
				Assert.Equal(saved, steering.GetValue(GameObject.Find("PlayerCar").GetComponent<car>()));
				Assert.True(AudioListener.pause);
				Assert.False(options.kuwahara.enabled);

				SaveMap.SetBool("tutorialPlayed", true);
				World.Run(0.2f, "key M", "click DeleteSaves");
				Assert.False(AudioListener.pause);
				Assert.False(SaveMap.GetBool("tutorialPlayed", false));
			}
			finally { Options.audioIsOff = false; }
		}

		[Fact]
		public void AudioBuses_VolumesPauseAndWorldFadeOut()
		{
			World.Start("SPLASH");
			FMODIntegration.SetMusicVolume(0.4f);
			FMODIntegration.SetSFXVolume(0.6f);
			FMODIntegration.SetWorldVolume(1f);
			Assert.Equal(new[] { 0.4f, 0.6f, 1f }, new[] { "bus:/MUSIC", "bus:/SFX", "bus:/SFX/WORLD" }.Select(p => { Bus(p).getVolume(out float v); return v; }));

			FMODIntegration.PauseAudio(true);
			Assert.All(new[] { "bus:/MUSIC", "bus:/SFX", "bus:/SFX/WORLD" }, p => { Bus(p).getPaused(out bool paused); Assert.True(paused); });
			FMODIntegration.PauseAudio(false);
			Assert.All(new[] { "bus:/MUSIC", "bus:/SFX", "bus:/SFX/WORLD" }, p => { Bus(p).getPaused(out bool paused); Assert.False(paused); });

			UnityEngine.Object.FindObjectOfType<splash>().StartCoroutine(FMODIntegration.FadeOutWorldVolume(2f));
			World.Run(1f);
			Bus("bus:/SFX/WORLD").getVolume(out float half);
			Assert.InRange(half, 0.45f, 0.55f);
			World.Run(1.1f);
			Bus("bus:/SFX/WORLD").getVolume(out float none);
			Assert.Equal(0f, none);
		}

		[Fact]
		public void ImageEffectsAndSettings_LookupFilterGraphicsFoamAndLogo() => WithHome(docs =>
		{
			StartLevel();
			Screen.SetResolution(1280, 720, false);
			QualitySettings.vSyncCount = 0;
			World.Run(0.1f, "key K");
			Assert.Equal((60, 8, 1, 1920, 1080, true), (Application.targetFrameRate, QualitySettings.antiAliasing, QualitySettings.vSyncCount,
				Screen.width, Screen.height, Screen.fullScreen));

			// The capture rendered the main camera through the filter: its material got the lookup texture and amount.
			CC_LookupFilter filter = GameObject.Find("Main Camera").GetComponent<CC_LookupFilter>();
			var material = (Material)typeof(CC_Base).GetField("_material", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(filter);
			Assert.Same(filter.lookupTexture, material.GetTexture("_LookupTex"));
			Assert.Equal(filter.amount, material.GetFloat("_Amount"));
			Assert.Single(Directory.GetFiles(docs, "WOAscreen_*.png"));

			// The level keeps its location's water height (Rome's); the foam debug scene sets its own: foam under
			// each body crossing the water, none under the roofs, all hidden.
			Assert.Equal(-0.305f, GameObject.Find("FoamGenerator").GetComponent<FoamGenerator>().waterHeight);
			World.Start(Example.Effects.DebugFoamScene);
			var cars = GameObject.Find("DebugFoam").GetComponent<DebugFoam>().objectParent;
			foreach (Transform c in cars)
			{
				Transform foam = c.Find("Body/Foam");
				Assert.Equal(-0.3f, foam.position.y, 4);
				Assert.Null(c.Find("Roof/Foam"));
				Assert.All(c.GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));
			}

			// On a device without image effects the filter turns itself off.
			StartLevel();
			SystemInfo.supportsImageEffects = false;
			World.Run(0.05f);
			Assert.False(GameObject.Find("Main Camera").GetComponent<CC_LookupFilter>().enabled);

			World.Start("MAINMENU");
			AnimText anim = UnityEngine.Object.FindObjectOfType<AnimText>();
			World.Run(0.6f);
			Assert.Contains(anim.logo.sprite, anim.spritesSR);
		});
	}
}
