// The SPLASH scene: the objects its scripts look up by name or are wired to. The framework's object, the
// "Main Camera" with the splash (disclaimer, logo, loading) and the user change screen (both get
// SaveManager.Load's "LoadingResults"), the intro canvas and the startup canvas with loading and "press".
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class SplashScene
	{
		public const string Name = "SPLASH";

		/// <summary>
		/// One font asset, carrying only a name, is shared by every label's ChangeFont component
		/// made through Text below.
		/// </summary>
		static readonly TMP_FontAsset Arial = new TMP_FontAsset { name = "placeholder arial font" };

		public static void Build()
		{
			Example.Build.LanleLiaManager();

			var canvas = Example.Build.Obj("Canvas", null, typeof(Canvas)).transform;
			// The background group is shared: it goes to the splash script and also to the user
			// change script, so both can drive the same background.
			var background = Example.Build.Group("Background", canvas, 1);
			Example.Build.Image("BackgroundImage", background.transform);
			var disclaimer = Example.Build.Group("Disclaimer", canvas);
			var disclaimerText = Text("DisclaimerText", disclaimer.transform);
			// Each logo is its own canvas group holding a child image named after it, for example
			// "SantaLogo" gets "SantaLogoImage".
			var santaLogo = Logo("SantaLogo", canvas);
			var lanleliaLogo = Logo("LanleLiaLogo", canvas);
			var unityLogo = Logo("UnityLogo", canvas);
			var loadError = Example.Build.Group("LoadError", canvas);
			var loadStop = Example.Build.Group("LoadStop", canvas);
			var loadOk = Example.Build.Group("LoadOk", canvas);

			// Startup is a second root canvas, separate from "Canvas". The splash script gets the
			// whole object, and its Loading and PressA groups also go to the user change script.
			var startup = Example.Build.Obj("Startup", null, typeof(Canvas));
			var loading = Example.Build.Group("Loading", startup.transform);
			var press = Example.Build.Group("PressA", startup.transform);

			var camera = Example.Build.Obj("Main Camera", null, typeof(Camera));
			// Both scripts sit on the camera object, and each field below hands splash one group
			// or label built above.
			var s = camera.AddComponent<splash>();
			s.m_startStatus = StartStatus.disclaimer;
			s.fade_time = 0.5f;
			s.disclaimer_time = 3;
			s.santalogo_time = 2;
			s.lanlelialogo_time = 2;
			s.unitylogo_time = 2;
			s.startupObject = startup;
			s.disclaimerCanvasGroup = disclaimer;
			s.disclaimerText = disclaimerText;
			s.santaLogoCanvasGroup = santaLogo;
			s.lanleliaLogoCanvasGroup = lanleliaLogo;
			s.unityLogoCanvasGroup = unityLogo;
			s.backgroundCanvasGroup = background;
			s.loadingCanvasGroup = loading;
			s.loadingText = Text("LoadingText", loading.transform);
			s.pressACanvasGroup = press;
			s.pressText = Text("PressText", press.transform);
			// The cross image is assigned to no field. As a child of the press group it still
			// shows and fades with that group's alpha.
			Example.Build.Image("PressCrossImage", press.transform);
			s.toStartText = Text("ToStartText", press.transform);
			s.loadErrorCanvasGroup = loadError;
			s.explanationLoadErrorText = Text("ExplanationLoadErrorText", loadError.transform);
			s.crossLoadErrorImage = Example.Build.Image("CrossLoadErrorImage", loadError.transform);
			s.retryLoadErrorText = Text("RetryLoadErrorText", loadError.transform);
			s.circleLoadErrorImage = Example.Build.Image("CircleLoadErrorImage", loadError.transform);
			s.deleteLoadErrorText = Text("DeleteLoadErrorText", loadError.transform);
			s.loadStopCanvasGroup = loadStop;
			s.explanationLoadStopText = Text("ExplanationLoadStopText", loadStop.transform);
			s.crossLoadStopImage = Example.Build.Image("CrossLoadStopImage", loadStop.transform);
			s.saveLoadStopText = Text("SaveLoadStopText", loadStop.transform);
			s.loadOkCanvasGroup = loadOk;

			// The user change script starts at pressA and is wired to the same objects as splash,
			// not to copies. Its loading, press and to-start texts are read back from s, so they
			// must be assigned above before this point.
			var user = camera.AddComponent<changexboxuser>();
			user.m_startStatus = ChangeUserStatus.pressA;
			user.fade_time = 0.5f;
			user.backgroundCanvasGroup = background;
			user.loadingCanvasGroup = loading;
			user.loadingText = s.loadingText;
			user.pressACanvasGroup = press;
			user.pressText = s.pressText;
			user.toStartText = s.toStartText;
			Effects.AddCapture(camera.GetComponent<Camera>());
		}

		// A text with the font switch the scene gives every label (for languages the normal font lacks).
		static TextMeshProUGUI Text(string name, Transform parent)
		{
			var text = Example.Build.Text(name, parent);
			text.gameObject.AddComponent<ChangeFont>().fontArial = Arial;
			return text;
		}

		/// <summary>
		/// Builds the group and then its image child, and returns the group. The caller can then
		/// fade the whole logo through that one canvas group.
		/// </summary>
		static CanvasGroup Logo(string name, Transform parent)
		{
			var group = Example.Build.Group(name, parent);
			Example.Build.Image(name + "Image", group.transform);
			return group;
		}
	}
}
