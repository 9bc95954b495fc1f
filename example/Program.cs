// The start: a console program that plays the engine's part. It registers a builder for each scene,
// loads the first one, ticks frames as fast as the machine allows and feeds the scripted input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	public static class Program
	{
		const string Usage =
@"usage: example [--scene NAME] [--seconds N] [--debug] [--editor] [--save DIR] [--script FILE] [--do ""@T EVENT""]...
  --scene    scene to start in (default SPLASH)
  --seconds  game seconds to run (default 60); the run also ends on Application.Quit
  --debug    a debug build (Debug.isDebugBuild)
  --editor   run as in the editor (Application.isEditor)
  --save     folder for saves (Application.persistentDataPath; default $GAME_SAVE_DIR or ./save)
  --script   a file of timed events, one per line; --do adds one event
events (T in game seconds, HOLD in seconds, default one tenth; a space in a button or axis name is '_'):
  @T key KEYCODE [HOLD]      @T button NAME [HOLD]      @T axis NAME VALUE [HOLD]
  @T mouse BUTTON [HOLD]     @T mousepos X Y
  @T pad ACTION [HOLD]       @T padaxis ACTION VALUE [HOLD]   (the virtual gamepad)
  @T click OBJECT            (a pointer click on the UI object of that name)
  @T type TEXT               @T gui LABEL               (the immediate-mode GUI)
  @T look                    (prints the visible UI texts, the selection and the scene)
  @T userchange              (the platform signals a user change: the save is loaded again)
a launcher's parameter -NAME=VALUE (such as -AUTH_PASSWORD=code for the online services) passes to the game";

		public static int Main(string[] args)
		{
			string scene = "SPLASH";
			float seconds = 60;
			var script = new Script();
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--scene": scene = args[++i]; break;
					case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
					case "--debug": Host.IsDebugBuild = true; break;
					case "--editor": Host.IsEditor = true; break;
					case "--save": Host.PersistentDataPath = Path.GetFullPath(args[++i]); break;
					case "--script": script.AddLines(File.ReadAllLines(args[++i])); break;
					case "--do": script.Add(args[++i]); break;
					default:
						// A launcher's parameter such as -AUTH_PASSWORD=code is read by the game itself.
						if (args[i].StartsWith("-") && args[i].Contains('='))
							break;
						Console.Error.WriteLine(Usage);
						return 2;
				}
			}
			// The engine's player gives the home folder as the user's Personal folder (where captures go).
			if (Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR") == null)
				Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Environment.GetEnvironmentVariable("HOME"));
			Session.Start(scene);
			Session.Run(seconds, script);
			return 0;
		}
	}

	/// <summary>Starts the world in a scene and runs it; the tests go through the same calls.</summary>
	public static class Session
	{
		public static void Start(string scene)
		{
			Scenes.RegisterAll();
			Host.LoadScene(scene);
		}

		public static void Run(float seconds, Script script = null)
		{
			float end = Time.time + seconds;
			while (!Host.QuitRequested && Time.time < end)
			{
				script?.Apply(Time.time);
				string scene = SceneManager.GetActiveScene().name;
				Host.Step();
				if (SceneManager.GetActiveScene().name != scene)
					Debug.Log("scene loaded: " + SceneManager.GetActiveScene().name);
			}
		}
	}
}
