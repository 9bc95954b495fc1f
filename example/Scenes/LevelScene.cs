// The LEVEL scene: the objects its scripts look up by name or are wired to.
using System;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Make = Example.Build;

namespace Example
{
	/// <summary>
	/// Builds the level from code alone: every object is created through Make and linked to the
	/// others by plain field assignments, and the static tables supply per-location seeds and
	/// colours.
	/// </summary>
	public static class LevelScene
	{
		public const string Name = "LEVEL";

		// A seed per location (the same road at every visit) and the tutorial's.
		static readonly int[] Seeds = { 1978, 2411, 1703, 3107, 4242, 5150 };

		// Main, secondary (sky, glass, sand, sea) and alternate colours per location, in LOCATIONS order.
		static readonly string[][] Palettes =
		{
			new[] { "#6b6b6b", "#d9c9a3", "#e8b27a", "#4f7a3a", "#f2c38b", "#bcd7e6", "#e6d3a1", "#2f6f8f", "#b5523b", "#2e5e4e" },
			new[] { "#707070", "#c9c49a", "#dcd0b8", "#5a7d3c", "#a9d2e8", "#cfe3ec", "#e9dcb0", "#1f5f8b", "#8c3b2e", "#3b6e8f" },
			new[] { "#666666", "#9fb07a", "#d8c8a8", "#3f6b35", "#9ec4dc", "#c8dde8", "#d9cfa8", "#35607a", "#9b4a32", "#556b2f" },
			new[] { "#6e6e6e", "#b8a98a", "#c9b8a0", "#4a6b3a", "#e8a56b", "#f0d0b0", "#e0c89a", "#27597a", "#7a3b2a", "#4b5d6b" },
			new[] { "#686868", "#c8a46b", "#d9b48c", "#6b7a3a", "#f0c080", "#f2dcb8", "#dcc08a", "#3a5a6b", "#a0522d", "#6b4b2e" },
			new[] { "#727272", "#d8d0b0", "#f0e0c0", "#5b8a4a", "#8fc8e8", "#d8eef8", "#f0e4b8", "#2a7aa8", "#c0603b", "#2e7e8e" },
		};

		/// <summary>
		/// Layers are named before anything uses them, and the LanleLiaManager is made only when
		/// GameObject.Find sees none, so building into a scene that already has one never adds a
		/// second.
		/// </summary>
		public static void Build()
		{
			LayerMask.SetLayerName(LevelAssets.GroundLayer, "ground");
			LayerMask.SetLayerName(LevelAssets.RoadLayer, "road");
			LayerMask.SetLayerName(LevelAssets.SeaLayer, "sea");
			LayerMask.SetLayerName(LevelAssets.CarsLayer, "cars");
			LayerMask.SetLayerName(LevelAssets.NoReflectionsLayer, "noReflections");
			LevelAssets a = LevelAssets.Get();
			if (GameObject.Find("LanleLiaManager") == null)
				Make.LanleLiaManager();

			// Created in the order their Awake must run: the decorations make their lists and location names
			// and the player's car takes the chosen car, both read by the mission's jump to a later start
			// point; the mission sets the location and seed, then the road is generated and the palette reads
			// the location.
			TopicManager tm = Make.Obj("TopicManager", null, typeof(TopicManager)).GetComponent<TopicManager>();
			DecorationsGenerator dg = Make.Obj("DecorationsGenerator", null, typeof(DecorationsGenerator)).GetComponent<DecorationsGenerator>();
			car player = Car(Make.Obj("PlayerCar"), a, CARS.Citroen2cv);
			MissionManager mm = Make.Obj("MissionManager", null, typeof(MissionManager)).GetComponent<MissionManager>();
			FoamGenerator foam = Make.Obj("FoamGenerator", null, typeof(FoamGenerator)).GetComponent<FoamGenerator>();
			RoadGenerator rg = Make.Obj("RoadGenerator", null, typeof(RoadGenerator)).GetComponent<RoadGenerator>();
			PaletteManager pm = Make.Obj("PaletteManager", null, typeof(PaletteManager)).GetComponent<PaletteManager>();

			// The player sits at x 0.25, and the rival and first racer sit at x -0.25 with the
			// same z of 0.8, side by side 0.5 apart.
			player.transform.position = new Vector3(0.25f, 0, 0.8f);
			// Car sets autostart from its ai flag, which is false for the player, so it is
			// switched back on here.
			player.autostart = true;
			player.kineticLinesNightMaterial = Make.Material("kinetic lines night");
			player.rg = rg;

			foam.waterHeight = -0.3f;
			foam.foamMaterial = a.foam;

			dg.locations = a.locations;
			dg.nightDecorations = a.night;
			// Density falls linearly from 0.55 at 0 to 0.45 at 1, giving 0.5 halfway.
			dg.decorationDensity = AnimationCurve.Linear(0, 0.55f, 1, 0.45f);
			dg.decorationRows = 3;
			dg.roadWidth = 1f;
			// This bit mask has only the ground and sea layer bits set; every mask in this method
			// is built the same way, as 1 shifted left by the layer number.
			dg.activeLayers = (1 << LevelAssets.GroundLayer) | (1 << LevelAssets.SeaLayer);
			dg.animateDecoration = true;
			dg.randomNUMS = 500;
			dg.mm = mm;
			dg.foamGen = foam;

			rg.roadStraightness = new[] { 0.8f, 0.6f, 0.5f, 0.4f };
			rg.startLocation = LOCATIONS.Rome_l0;
			// Ten slots, one per row of the stops table below; the table must not have more rows
			// than this array, or the loop throws IndexOutOfRangeException.
			rg.challengeStops = new CHALLENGESTOPS[10];
			// A hitchhiker per story scene (the dialogue's scene n answers "hitch<n>"), the bank and the hospital.
			string[][] stops = { new[] { "tobacco", "disco" }, new[] { "hitch1" }, new[] { "hitch2" }, new[] { "hitch2" }, new[] { "hitch3" },
				new[] { "hitch3" }, new[] { "bank", "hitch4" }, new[] { "hitch5" }, new[] { "hitch5" }, new[] { "hospital", "hitch6" } };
			for (int c = 0; c < stops.Length; c++)
				rg.challengeStops[c] = new CHALLENGESTOPS { stops = Array.ConvertAll(stops[c], t => a.stops[t]) };
			rg.straight_road = a.straight;
			rg.fork_road = a.fork;
			rg.deg30_road = a.deg30;
			rg.deg60_road = a.deg60;
			rg.deg90_road = a.deg90;
			// Index 3 of the secondary set is its sea entry, in the order the palette comment
			// gives (sky, glass, sand, sea).
			rg.seaMat = a.secondary[3];
			rg.groundMat = a.main[1];
			rg.forkTexture = Make.Texture("fork");
			rg.forkTextureR = Make.Texture("fork right");
			rg.roadLayerMask = 1 << LevelAssets.RoadLayer;
			rg.groundLayerMask = 1 << LevelAssets.GroundLayer;
			rg.seaLayerMask = 1 << LevelAssets.SeaLayer;
			rg.decorationsGen = dg;
			rg.foamGen = foam;
			rg.maxTrafficNumber = 8;
			rg.aiCar = a.trafficCar.GetComponent<Traffic>();
			rg.playerCar = player;
			rg.mm = mm;
			rg.shoreMaterial = Make.Material("shore");

			// The camera rig: a pivot that follows the car, the main camera on it and a second camera (with the
			// post effects the modes switch) that copies its field of view.
			Transform pivot = Make.Obj("CameraPivot").transform;
			pivot.position = player.transform.position;
			pivot.rotation = Quaternion.Euler(0, -30, 0);
			GameObject mainCamera = Make.Obj("Main Camera", pivot, typeof(Camera), typeof(NewCameraFollow));
			// The offset (0, 40, -40) lies on the 45° line the camera is pitched along, so the
			// camera looks straight at the pivot from about 56.6 units away; with a field of view
			// of 8 this gives a narrow view of the car.
			mainCamera.transform.localPosition = new Vector3(0, 40, -40);
			mainCamera.transform.localRotation = Quaternion.Euler(45, 0, 0);
			mainCamera.GetComponent<Camera>().fieldOfView = 8; // what scenic mode (no zoom animation) starts with
			NewCameraFollow follow = mainCamera.GetComponent<NewCameraFollow>();
			follow.playerCar = player;
			follow.cameraPivot = pivot;
			follow.animateFOV = true;
			follow.introFOV = true;
			// The intro curve runs from 5 to 8 and the driving curve from 8 to 12, so both meet at
			// 8, the starting value set above.
			follow.fovCurve = AnimationCurve.Linear(0, 8, 1, 12);
			follow.introCurve = AnimationCurve.Linear(0, 5, 1, 8);
			GameObject gui = Make.Obj("GUI Camera", mainCamera.transform, typeof(Camera), typeof(copyCamera));
			gui.GetComponent<copyCamera>().mainCameraFollow = follow;
			// Adds two postVHSPro components, the first without and the second with fisheye;
			// these, the grayscale and the bloom are all added disabled.
			foreach (bool fisheye in new[] { false, true })
			{
				var vhs = gui.AddComponent<postVHSPro>();
				vhs.fisheyeOn = fisheye;
				vhs.enabled = false;
			}
			gui.AddComponent<Grayscale>().enabled = false;
			FastBloom bloom = gui.AddComponent<FastBloom>();
			bloom.enabled = false;

			Light sun = Make.Obj("Sun", null, typeof(Light)).GetComponent<Light>();
			sun.transform.rotation = Quaternion.Euler(50, -30, 0);
			sun.shadows = LightShadows.Soft; // the day keeps the scene's shadows; night turns them off
			pm.decGen = dg;
			pm.roadGen = rg;
			pm.dayLength = 300;
			pm.distanceBased = true;
			pm.mainMaterials = a.main;
			pm.secondaryMaterials = a.secondary;
			pm.alternateMaterials = a.alternate;
			pm.transparentMaterial = a.transparent;
			pm.carLightsMaterial = a.carLights;
			pm.cameraColorIndex = 0;
			pm.transparentMaterialIndex = 1;
			pm.carStopsMaterial = a.carStops;
			pm.carStopsColor = Color.red;
			pm.carWindowsMaterial = a.carWindows;
			pm.carWindowsColor = new Color(1f, 0.9f, 0.6f);
			pm.emittiveMatIndex = 2;
			pm.nightWindowTexture = Make.Texture("night windows");
			pm.nightShadowColor = new Color(0.1f, 0.1f, 0.25f);
			pm.dayShadowColor = new Color(0.5f, 0.5f, 0.55f);
			pm.nightSunColor = new Color(0.15f, 0.15f, 0.35f);
			pm.sun = sun;
			pm.bloom = bloom;
			pm.guiCamera = gui;
			// Adds one entry per palette row, with the row index cast to LOCATIONS, so the rows
			// must follow the enum's order and count. Each row needs exactly ten colours: 0..4
			// main (four), 4..8 secondary (four) and 8..10 alternate (two); a shorter row makes a
			// range throw. c[7], the last secondary colour and so the sea, also tints a
			// per-location sea material.
			pm.locationsColors = new LOCATIONSCOLORS[Palettes.Length];
			for (int l = 0; l < Palettes.Length; l++)
			{
				Color[] c = Array.ConvertAll(Palettes[l], Hex);
				pm.locationsColors[l] = new LOCATIONSCOLORS
				{
					locationName = (LOCATIONS)l,
					mainColors = c[0..4],
					secondaryColors = c[4..8],
					alternateColors = c[8..10],
					seaMaterial = Make.Material("sea " + (LOCATIONS)l, c[7])
				};
			}
			// Three sun arcs, each starting where the previous one ended; the second, for example,
			// runs from (40, 20, 0) to (25, 60, 0).
			pm.sunAnglesPerLevel = new[]
			{
				new SUNANGLES { startSunAngle = new Vector3(60, -30, 0), endSunAngle = new Vector3(40, 20, 0) },
				new SUNANGLES { startSunAngle = new Vector3(40, 20, 0), endSunAngle = new Vector3(25, 60, 0) },
				new SUNANGLES { startSunAngle = new Vector3(25, 60, 0), endSunAngle = new Vector3(8, 90, 0) },
			};

			// The fades: the black plane, the location's postcard, the total fade and the UI fade.
			FadeInOut Fade(string name, float alpha, int dir, float speed)
			{
				// Each fade is a child of the main camera, so it moves with the view, and it draws
				// a quad with a black material named after the fade.
				GameObject go = Make.Obj(name, mainCamera.transform, typeof(FadeInOut), typeof(MeshFilter), typeof(MeshRenderer));
				go.GetComponent<MeshFilter>().sharedMesh = LevelAssets.Quad(-1, 1, -1, 1);
				go.GetComponent<MeshRenderer>().sharedMaterial = Make.Material(name, Color.black);
				FadeInOut fade = go.GetComponent<FadeInOut>();
				fade.fadePlane = go.GetComponent<MeshRenderer>();
				fade.alpha = alpha;
				fade.fadeDir = dir;
				fade.fadeSpeed = speed;
				return fade;
			}
			// BlackFade and BackgroundFade start at alpha 1 with direction -1, the background at
			// half the speed (0.25 against 0.5); FadeTotal starts at alpha 0 with direction 0.
			mm.blackFade = Fade("BlackFade", 1, -1, 0.5f);
			mm.backgroundFade = Fade("BackgroundFade", 1, -1, 0.25f);
			mm.fadeTotal = Fade("FadeTotal", 0, 0, 0.5f);
			GameObject fadeCanvas = Make.Ui("FadeCanvas", null, typeof(Canvas));
			Image uiFade = Make.Image("UIBlackFade", fadeCanvas.transform);
			uiFade.color = new Color(0, 0, 0, 0);
			mm.UIBlackFade = uiFade.gameObject.AddComponent<UIFadeInOut>();

			// The mission: the challenges' data and cars, the sounds, seeds, backgrounds and epilogue.
			mm.tm = tm;
			mm.rg = rg;
			mm.pm = pm;
			mm.debugChallenge = CHALLENGES.C1_Dialogue;
			// The array is cloned so the mission gets its own copy: changes to mm.levelsSeeds
			// never reach the static Seeds, and each Build starts from the same six values.
			mm.levelsSeeds = (int[])Seeds.Clone();
			mm.tutorialSeed = 777;
			mm.endingRoadBlocs = 5;
			mm.playNewsPercent = 0.2f;
			mm.playAmbience = true;
			mm.dialogueChallenge = new CHALLENGE1();
			mm.collisionsChallenge = new CHALLENGE2 { maxCollisions = 10 };
			// The rival is built inactive beside the player's start, through AiCar.
			mm.duelChallenge = new CHALLENGE3 { rival = AiCar("Rival", a, rg, CARS.CitroenSM, new Vector3(-0.25f, 0, 0.8f)) };
			mm.timeTrialChallenge = new CHALLENGE4 { maxTime = 150 };
			// traffic: true enables this car's Traffic driver; the car is then deactivated right
			// away.
			car tail = Car(Make.Obj("TailCar"), a, CARS.LANCIA_BETA_MONTECARLO, traffic: true);
			tail.rg = rg;
			tail.gameObject.SetActive(false);
			tail.trafficScript.percentsPerSecond = 0.5f; // a block a second: slower than the player's top speed, faster than its lowest
			mm.tailCarChallenge = new CHALLENGE5 { terrorist = tail.trafficScript, maxIndexDistance = 35, maxDistanceAbs = 80, carColor = new Color(0.1f, 0.1f, 0.1f) };
			mm.burglaryChallenge = new CHALLENGE6();
			mm.policeChallenge = new CHALLENGE7 { police = AiCar("Police", a, rg, CARS.Police, new Vector3(-0.25f, 0, 0.4f)), sirenSound = Make.Emitter("Siren", null, "event:/Cars/Extra/siren") };
			var race = new CHALLENGE8
			{
				racers = new[]
				{
					AiCar("Racer0", a, rg, CARS.LotusEsprit, new Vector3(-0.25f, 0, 0.8f)),
					AiCar("Racer1", a, rg, CARS.Roadster, new Vector3(0.25f, 0, 1.8f)),
					AiCar("Racer2", a, rg, CARS.CitroenSM, new Vector3(-0.25f, 0, 1.8f)),
				},
				raceStart = Make.Obj("RaceStart"),
				raceEnd = Make.Obj("RaceEnd", null, typeof(BoxCollider), typeof(CheckRaceEnd)),
				raceLights = new GameObject[5],
				lightsSound = Make.Emitter("RaceLightsSound", null, "event:/Race/lights"),
				startSound = Make.Emitter("RaceStartSound", null, "event:/Race/start"),
			};
			// Car copies autostart from the ai flag, so AiCar leaves it on; the racers alone are
			// switched off here, unlike the rival and the police.
			foreach (car racer in race.racers)
				racer.autostart = false;
			// A trigger box 3 wide, 1 high and 0.5 deep.
			race.raceEnd.GetComponent<BoxCollider>().isTrigger = true;
			race.raceEnd.GetComponent<BoxCollider>().size = new Vector3(3, 1, 0.5f);
			race.raceStart.SetActive(false);
			race.raceEnd.SetActive(false);
			// Five lights under raceStart: indices 0 to 3 are named RedLight0 to RedLight3, index
			// 4 is GreenLight, and all start off.
			for (int i = 0; i < 5; i++)
			{
				race.raceLights[i] = Make.Obj(i < 4 ? "RedLight" + i : "GreenLight", race.raceStart.transform, typeof(Light));
				race.raceLights[i].SetActive(false);
			}
			mm.raceChallenge = race;
			mm.ospitalChallenge = new CHALLENGE9 { carColor = new Color(0.95f, 0.95f, 0.95f) };
			Transform sounds = Make.Obj("MissionSounds").transform;
			mm.radioEmitter = Make.Emitter("Radio", sounds, "event:/Radio/radio_01");
			// The radio's tracks and news last minutes (the station jingle keeps the default length).
			for (int i = 1; i <= 6; i++)
				StudioEventEmitter.EventLengths["event:/Radio/radio_0" + i] = 150 + 10 * i;
			// The six track lengths above grow by 10, from 160 for i = 1 to 210 for i = 6; these
			// four news entries get 45 each. EventLengths is static on StudioEventEmitter, so the
			// values stay after this scene's objects are gone.
			for (int i = 1; i <= 4; i++)
				StudioEventEmitter.EventLengths["event:/Radio/radio_news_0" + i] = 45;
			mm.ambienceCoast = Make.Emitter("AmbienceCoast", sounds, "event:/Ambience/coast");
			mm.ambienceVillage = Make.Emitter("AmbienceVillage", sounds, "event:/Ambience/village");
			mm.ambienceRomeDay = Make.Emitter("AmbienceRomeDay", sounds, "event:/Ambience/rome_day");
			mm.ambienceRomeNight = Make.Emitter("AmbienceRomeNight", sounds, "event:/Ambience/rome_night");
			mm.cutsceneBG = Make.Emitter("CutsceneBG", sounds, "event:/Ambience/cutscene");
			// Six postcards, as many as Seeds and Palettes, each texture named "postcard " plus
			// the place.
			mm.backgrounds = Array.ConvertAll(new[] { "Rome", "Civitavecchia", "Bracciano", "Piombino", "Siena", "Viareggio" }, n => Make.Texture("postcard " + n));
			// One epilogue per ending, each with two backgrounds; i = 0 loads "epilogue 1a" and
			// "epilogue 1b".
			mm.epilogues = new epilogue[MissionManager.ENDINGS_NUM];
			for (int i = 0; i < mm.epilogues.Length; i++)
				mm.epilogues[i] = new epilogue { backgrounds = new[] { Make.Texture("epilogue " + (i + 1) + "a"), Make.Texture("epilogue " + (i + 1) + "b") } };
			mm.FPSCounter = Make.Obj("FPSCounter");
			mm.FPSCounter.SetActive(false);
			mm.epilogueCanvas = Make.Ui("EpilogueCanvas", null, typeof(Canvas)).GetComponent<Canvas>();
			mm.epilogueImage = Make.Ui<RawImage>("EpilogueImage", mm.epilogueCanvas.transform);
			mm.epilogueImageShadow = Make.Ui<RawImage>("EpilogueImageShadow", mm.epilogueCanvas.transform);
			mm.epilogueText = Make.Text("EpilogueText", mm.epilogueCanvas.transform);
			// The canvas is hidden only after its image, shadow and text have been created under
			// it.
			mm.epilogueCanvas.gameObject.SetActive(false);
			// The dialogue is built last because it takes tm, mm and the player car.
			mm.ds = Dialogue(tm, mm, player);
			Effects.Level();
		}

		// The dialogue: its system with the line codes and portraits, three options and the two balloon columns.
		static dialogueSystem Dialogue(TopicManager tm, MissionManager mm, car player)
		{
			// This one canvas holds the dialogue system, the portraits, the options and both
			// balloon columns.
			Transform canvas = Make.Ui("DialogueCanvas", null, typeof(Canvas)).transform;
			// LinecodeManager and dialogueSystem share one object; the system's linecodeManager is
			// that component, and it gets the same TopicManager as the mission.
			GameObject system = Make.Obj("DialogueSystem", canvas, typeof(LinecodeManager), typeof(dialogueSystem));
			dialogueSystem ds = system.GetComponent<dialogueSystem>();
			ds.linecodeManager = system.GetComponent<LinecodeManager>();
			ds.linecodeManager.m_gTopicManager = tm;
			ds.missionManager = mm;
			ds.carReference = player;
			ds.driverName = "Lella";
			ds.passengerName = "Olga";
			ds.sLastLineBeforeStop = ""; // a loaded scene gives its serialized strings "", never null
			// The selection time limits keep max (8) above min (4).
			ds.maxTimeToSelect = 8;
			ds.minTimeToSelect = 4;
			ds.typeDelay = 0.03f;
			ds.tutorialDialogueDelay = 3;
			ds.selectionGFXNightColor = new Color(0.3f, 0.3f, 0.6f);
			ds.optionGFXNightColor = new Color(0.2f, 0.2f, 0.4f);
			ds.portraitsLightNightColor = new Color(0.4f, 0.4f, 0.8f);
			ds.portraitsLight = Make.Obj("PortraitsLight", canvas, typeof(Light)).GetComponent<Light>();
			ds.changeDialogueSound = Make.Emitter("ChangeDialogueSound", system.transform, "event:/UI/dialogue_change");
			ds.typePlayerSound = Make.Emitter("TypePlayerSound", system.transform, "event:/UI/type_player");
			ds.typeNPCSound = Make.Emitter("TypeNPCSound", system.transform, "event:/UI/type_npc");

			GameObject portraits = Make.Ui("Portraits", canvas, typeof(ExpressionsManager));
			ExpressionsManager em = portraits.GetComponent<ExpressionsManager>();
			em.driverPortrait = Make.Image("DriverPortrait", portraits.transform);
			// The two portraits mirror each other about the canvas centre, at x ±300 and y -200.
			em.driverPortrait.transform.localPosition = new Vector3(-300, -200, 0);
			em.passengerPortrait = Make.Image("PassengerPortrait", portraits.transform);
			em.passengerPortrait.transform.localPosition = new Vector3(300, -200, 0);
			// Every CHARACTERS value gets the same four expressions, and each sprite is named by
			// the character, then the expression; a value C with "happy", for example, loads "C
			// happy".
			em.charactersExpressions = Array.ConvertAll((CHARACTERS[])Enum.GetValues(typeof(CHARACTERS)), c => new CHARACTERSEXPRESSIONS
			{
				character = c,
				expressions = Array.ConvertAll(new[] { "neutral", "happy", "sad", "angry" }, e => new EXPRESSIONS { expressionName = e, expressionTexture = Make.Sprite(c + " " + e) })
			});
			ds.expressionsManager = em;

			Transform options = Make.Ui("Options", canvas).transform;
			// Each option is a background Image carrying the DialogueOption, with its text as a
			// child.
			DialogueOption Option(string name)
			{
				Image back = Make.Image(name, options);
				DialogueOption option = back.gameObject.AddComponent<DialogueOption>();
				option.backgroundObject = back;
				option.textObject = Make.Text("Text", back.transform);
				return option;
			}
			ds.optionTOP = Option("OptionTOP");
			ds.optionDEF = Option("OptionDEF");
			ds.optionBOT = Option("OptionBOT");
			// Both arrays are in TOP, DEF, BOT order, so index i of the texts and of the
			// backgrounds is the same option.
			ds.dialogueOptions = new[] { ds.optionTOP.textObject, ds.optionDEF.textObject, ds.optionBOT.textObject };
			ds.dialogueOptionsBG = new[] { ds.optionTOP.backgroundObject, ds.optionDEF.backgroundObject, ds.optionBOT.backgroundObject };
			ds.selectionGFX = Make.Image("SelectionGFX", options).rectTransform;
			// Column fills the balloon field through its out parameter, and its return value is
			// the text array.
			ds.dialogueLeft = Column("Left", canvas, out ds.dialogueLeftBG);
			ds.dialogueRight = Column("Right", canvas, out ds.dialogueRightBG);
			return ds;
		}

		/// <summary>
		/// Builds four lines and four balloons per side, paired by index. Each balloon is created
		/// before its line, so it is the earlier sibling, and Unity UI draws the text on top of it.
		/// </summary>
		static TextMeshProUGUI[] Column(string side, Transform canvas, out Image[] balloons)
		{
			Transform column = Make.Ui(side + "Column", canvas).transform;
			var lines = new TextMeshProUGUI[4];
			balloons = new Image[4];
			for (int i = 0; i < 4; i++)
			{
				balloons[i] = Make.Image(side + "Balloon" + i, column);
				lines[i] = Make.Text(side + "Line" + i, column);
			}
			return lines;
		}

		static car AiCar(string name, LevelAssets a, RoadGenerator rg, CARS model, Vector3 position)
		{
			// ai: true makes Car turn autostart on; the car is then placed, given the road and
			// left inactive.
			car ai = Car(Make.Obj(name), a, model, ai: true);
			ai.transform.position = position;
			ai.rg = rg;
			ai.gameObject.SetActive(false);
			return ai;
		}

		// A car as car.cs reads it: its properties for every car, the road and collision layers, the sounds it
		// plays without checks, dust, lights and kinetic lines, and a Traffic (driving it only for traffic cars).
		public static car Car(GameObject go, LevelAssets a, CARS model, bool traffic = false, bool ai = false)
		{
			// Every car, player or not, gets the same handling values, masks and crash curves;
			// only the three flags differ.
			car c = go.AddComponent<car>();
			c.selectedCar = model;
			c.trafficCar = traffic;
			c.aiCar = ai;
			// Only AI cars start on their own; callers override this for the player and the
			// racers.
			c.autostart = ai;
			c.carsProperties = a.CarsProperties();
			c.turnSpeedFactor = 2f;
			c.dustAngle = 10;
			c.roadLayerMask = 1 << LevelAssets.RoadLayer;
			// Collisions test both the road and the cars layers, while carsLayerMask picks out the
			// cars layer alone.
			c.collisionsLayerMask = (1 << LevelAssets.RoadLayer) | (1 << LevelAssets.CarsLayer);
			c.carsLayerMask = 1 << LevelAssets.CarsLayer;
			// Both crash curves fall linearly to 0, from 1 in crashAnimCurve and from 0.6 in
			// carCrashAnimCurve, giving 0.5 and 0.3 halfway.
			c.crashAnimCurve = AnimationCurve.Linear(0, 1, 1, 0);
			c.carCrashAnimCurve = AnimationCurve.Linear(0, 0.6f, 1, 0);
			Transform sounds = Make.Obj("Sounds", go.transform).transform;
			// All the emitters hang under one Sounds child of the car.
			StudioEventEmitter Sound(string name, string path) => Make.Emitter(name, sounds, path);
			c.engineSound = Sound("Engine", "");
			c.engineTrafficSound = Sound("EngineTraffic", "");
			c.startSound = Sound("Start", "");
			c.doorSound = Sound("Door", "");
			c.stopSound = Sound("Stop", "");
			c.breaksSound = Sound("Brakes", "event:/Cars/brakes");
			c.hornSound = Sound("Horn", "event:/Cars/Medium/medium_horn");
			c.crashSound = Sound("Crash", "event:/Cars/crash");
			c.crashCarSound = Sound("CrashCar", "event:/Cars/crash_car");
			c.sirenSound = Sound("Siren", "event:/Cars/Extra/siren");
			c.dust = Make.Obj("Dust", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			c.kineticLines = Make.Obj("KineticLines", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			// The kinetic lines start inactive and the car lights start disabled.
			c.kineticLines.gameObject.SetActive(false);
			c.carLights = Make.Obj("Lights", go.transform, typeof(Light)).GetComponent<Light>();
			c.carLights.enabled = false;
			// Every car carries a Traffic that points back at it, but only traffic cars have it
			// enabled; percentsPerSecond starts at 1, and the tail car lowers it to 0.5.
			Traffic t = go.AddComponent<Traffic>();
			t.carSystem = c;
			t.percentsPerSecond = 1f;
			t.enabled = traffic;
			c.trafficScript = t;
			return c;
		}

		static Color Hex(string hex)
		{
			// The text after the first character is read as a 24-bit hex RGB number. For example,
			// "#ff8000" gives 16744448, whose bytes 255, 128 and 0 become 1, about 0.502 and 0;
			// alpha stays 1. A non-hex digit makes Convert.ToInt32 throw FormatException.
			int v = Convert.ToInt32(hex.Substring(1), 16);
			return new Color((v >> 16 & 255) / 255f, (v >> 8 & 255) / 255f, (v & 255) / 255f);
		}
	}
}
