// The capture, options and effect components the scene builders place: the trailer capture (kept across
// scenes once made), the level's in-game options with the mouse sensitivity slider, delete button, Kuwahara
// effect and their event system, the colour lookup filter on the level's main camera, the foam debug scene
// and the main menu's animated logo.
using Colorful;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	public static class Effects
	{
		/// <summary>The capture object, made only where none is kept from an earlier scene; it renders the scene's cameras.</summary>
		public static MovieCapture AddCapture(params Camera[] cameras)
		{
			var capture = Object.FindObjectOfType<MovieCapture>();
			if (capture == null)
				capture = Build.Obj("MovieCapture", null, typeof(MovieCapture)).GetComponent<MovieCapture>();
			if (cameras.Length > 0)
				capture.cameras = cameras;
			return capture;
		}

		public const string DebugFoamScene = "DEBUGFOAM";

		/// <summary>The LEVEL's share: capture of its two cameras, options and lookup filter.</summary>
		public static void Level()
		{
			Camera main = GameObject.Find("Main Camera").GetComponent<Camera>();
			AddCapture(main, GameObject.Find("GUI Camera").GetComponent<Camera>());
			AddOptions(main);

			var filter = main.gameObject.AddComponent<CC_LookupFilter>();
			filter.shader = Shader.Find("Hidden/Lookup Filter");
			filter.lookupTexture = Build.Texture("colour lookup");
			filter.amount = 1f;
		}

		/// <summary>The foam debug scene: a foam generator and the debug group, whose Awake sets the generator's water
		/// height to its own (so it stays out of the played LEVEL, which keeps the location's).</summary>
		public static void BuildDebugFoam()
		{
			var foamGen = Build.Obj("FoamGenerator", null, typeof(FoamGenerator)).GetComponent<FoamGenerator>();
			foamGen.waterHeight = -0.3f;
			AddDebugFoam(foamGen);
		}

		static void AddOptions(Camera camera)
		{
			Build.Obj("EventSystem", null, typeof(EventSystem), typeof(MultiplatformInputModule));
			GameObject canvas = Build.Ui("OptionsCanvas", null, typeof(Canvas));
			Options options = canvas.AddComponent<Options>();
			options.sensitivitySlider = Build.Ui<Slider>("MouseSensitivity", canvas.transform);
			options.sensitivitySlider.minValue = 0.1f;
			options.sensitivitySlider.maxValue = 3f;
			options.sensitivitySlider.value = 1f;
			options.deleteButton = Build.Ui<Button>("DeleteSaves", canvas.transform);
			Build.Text("Text", options.deleteButton.transform, "Delete saves");
			options.deleteButton.onClick.AddListener(options.OnClick);
			options.kuwahara = camera.gameObject.AddComponent<Kuwahara>();
		}

		// Two car bodies standing in the sea beside the road (crossing the water) with a roof above it.
		static void AddDebugFoam(FoamGenerator foamGen)
		{
			GameObject root = Build.Obj("DebugFoam");
			Transform water = Build.Obj("Water", root.transform).transform;
			water.position = new Vector3(0, foamGen.waterHeight, 0);
			Transform cars = Build.Obj("Cars", root.transform).transform;
			for (int i = 0; i < 2; i++)
			{
				Transform car = Build.Obj("Car" + i, cars).transform;
				car.position = new Vector3(6 + i, foamGen.waterHeight - 0.05f, 0);
				Part(car, "Body", new Vector3(0.2f, 0.1f, 0.4f), new Vector3(0, 0.05f, 0));
				Part(car, "Roof", new Vector3(0.15f, 0.05f, 0.2f), new Vector3(0, 0.125f, 0));
			}
			DebugFoam debug = root.AddComponent<DebugFoam>();
			debug.objectParent = cars;
			debug.foamGen = foamGen;
			debug.water = water;
			debug.hideObjects = true;
		}

		static void Part(Transform car, string name, Vector3 size, Vector3 center)
		{
			GameObject part = Build.Obj(name, car, typeof(MeshFilter), typeof(MeshRenderer));
			part.GetComponent<MeshFilter>().sharedMesh = LevelAssets.Box(size, center);
			part.GetComponent<MeshRenderer>().sharedMaterial = Build.Material(name);
		}

		/// <summary>The logo's frames swapped by AnimText.</summary>
		public static void AnimateLogo(Image logo)
		{
			AnimText anim = logo.gameObject.AddComponent<AnimText>();
			anim.logo = logo;
			anim.spritesSR = new[] { Build.Sprite("Logo frame 1"), Build.Sprite("Logo frame 2"), Build.Sprite("Logo frame 3") };
			anim.frequency = 0.5f;
		}
	}
}
