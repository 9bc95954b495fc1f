// The scene builders the host registers: each builds what a scene of the game holds.
using UnityEngine;

namespace Example
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			Host.RegisterScene(SplashScene.Name, SplashScene.Build);
			Host.RegisterScene(MainMenuScene.Name, MainMenuScene.Build);
			Host.RegisterScene(LevelScene.Name, LevelScene.Build);
			Host.RegisterScene(CreditsScene.Name, CreditsScene.Build);
			Host.RegisterScene(WikiScene.Name, WikiScene.Build);
			Host.RegisterScene(Effects.DebugFoamScene, Effects.BuildDebugFoam);
		}
	}
}
