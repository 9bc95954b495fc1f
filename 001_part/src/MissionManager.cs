using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using LanleLia.Save;
using System;
using LanleLia.Text;
using UnityEngine.Events;
using LanleLia.Online.Trophy;
using FMODUnity;

/// Controls all game logic.
[System.Serializable]
public class MissionManager : MonoBehaviour
{
	public static int ENDINGS_NUM = 16;
	public static bool showPostcard = true;

	[HideInInspector]
	public bool endingDone = false;
	public bool useChrisLines = false;

	bool inCarStopDialogue = false; // Whether we're in a RoadBlock stop

	// debug requests
	public static bool debugDialogue = false;
	public int collisionsCounter = 0; // number of times the player collided with another object
	private int collisionThresholds;

	public static bool startFromCivitavecchia = false;
	public static bool startFromBracciano = false;

	/// The scene to play immediately
	public SCENES scene;
    /// If not <code>CHALLENGES.C0_Tutorial</code>, the game will start with this challenge.
    public CHALLENGES debugChallenge;

	// string identifier of current scene to use linecodes
	public string s_currentScene;

	public bool challengeWin = false;

	public bool inChallenge;

	// Global Challenge var
	public static int challenge = 0;

	// Global Ending
	public static int selectedEnding = 0;

	private bool forceChallengeWin = false;

	public CHALLENGE1 dialogueChallenge;
	public CHALLENGE2 collisionsChallenge;
	public CHALLENGE3 duelChallenge;
	public CHALLENGE4 timeTrialChallenge;
	public CHALLENGE5 tailCarChallenge;
	public CHALLENGE6 burglaryChallenge;
	public CHALLENGE7 policeChallenge;
	public CHALLENGE8 raceChallenge;
	public CHALLENGE9 ospitalChallenge;

	// FMOD channels
	public StudioEventEmitter radioEmitter = null;
	public StudioEventEmitter ambienceCoast = null;
	public StudioEventEmitter ambienceVillage = null;
	public StudioEventEmitter ambienceRomeDay = null;
	public StudioEventEmitter ambienceRomeNight = null;

	// FMOD background cutscene sounds
	public StudioEventEmitter cutsceneBG = null;

    /// Reference to the RoadGenerator.
    public RoadGenerator rg;
    /// Reference to the TopicManager.
    public TopicManager tm;

	// Fade-out and fade-in components
    public FadeInOut blackFade;
    public UIFadeInOut UIBlackFade;
    public FadeInOut backgroundFade;
    public FadeInOut fadeTotal;

    // Handle current RoadBlock
    public int currentRBIndex;
	public bool onBranch;
	public RoadBlock currentRB;

	public static bool nextLevel = false;
	public static LOCATIONS startLocation;
	public int[] levelsSeeds;
    public int tutorialSeed;

    // Current and selected main scene
    public static int sceneIndex;
    public static int selectedScene;

	// Dialog system ref and current decorations and RBs with dialogue lines
	public dialogueSystem ds;
	public List<Decoration> pointsOfInterest;
	public List<RoadBlock> stopBlocks;
	public Texture2D[] backgrounds;
	public epilogue[] epilogues;
    public int endingRoadBlocs;

	// How many RoadBlocks before points of interest and 'stops' topics are activated (as a reminder)
	private int distancePOIDialogue;
	private float distancePOITimeCheck;

	//Current Radio Music/News Index
    public static int currentMusic;

    //Current Radio Music/News Index
    public static int currentNews = -1;

    public float playNewsPercent;

    public bool playRadio = false;
	public bool playAmbience = false;

	public GameObject FPSCounter;
	public PaletteManager pm;

	public Canvas epilogueCanvas;
	public RawImage epilogueImage;
	public RawImage epilogueImageShadow;
	public TextMeshProUGUI epilogueText;

	private ValroNexInput linkToValronexInput;

	// Sounds IDs
	string[] musicSoundEvents;
	string[] radioNewsEvents;
	// Tune up the radio between two tracks.
	string musicChangeStationSoundEvent;

	// Completion Time
    public static float completionTime;

    float debugCutsceneTime;

	bool changedMusic;

	/// <summary>
	/// The awake function will do all the work to create all the object of the game and setup all the object needed for the player at start
	/// </summary>
	/// <returns></returns>
	public virtual void Awake()
	{
		pointsOfInterest = new List<Decoration>();
		stopBlocks = new List<RoadBlock>();
		musicSoundEvents = new string[] { "event:/Radio/radio_01", "event:/Radio/radio_02", "event:/Radio/radio_03", "event:/Radio/radio_04", 
			"event:/Radio/radio_05", "event:/Radio/radio_06" };
		radioNewsEvents = new string[] { "event:/Radio/radio_news_01", "event:/Radio/radio_news_02", "event:/Radio/radio_news_03", "event:/Radio/radio_news_04" };
		musicChangeStationSoundEvent = "event:/Radio/radio_change_station";
		distancePOIDialogue = 10;
		distancePOITimeCheck = 0.2f;
		debugCutsceneTime = Mathf.Infinity;

		///if we are not in Debug don't avoid the Default scene decided from the editor
		if(!Debug.isDebugBuild)
		{
            // Outside debug builds the inspector scene is ignored and falls back to Olga1_s1
            // below.
            scene = SCENES.Default;
		}

		FMODIntegration.SetWorldVolume(1.0f);

		// nextLevel is static and set before a scene reload, so a reload keeps the challenge,
		// scene and location chosen by the previous level instead of recomputing them.
		if (!nextLevel) // nextLevel skips certain inizialization
		{
			startLocation = rg.startLocation;

			if (debugChallenge != CHALLENGES.C0_Tutorial)
				challenge = (int)debugChallenge;
			else
				SelectChallenge();

			// Build the StoryRoadLibrary
			tm.InitializeTopicManager();

			// Add scene topics
			if(scene == SCENES.Default)
			{
				scene = SCENES.Olga1_s1;
			}
			selectedScene = (int)scene;

			// Check Challenge validity
			if ((selectedScene == 1 && startLocation != LOCATIONS.Lazio_l0) || 
				(selectedScene == 2 && startLocation != LOCATIONS.Civitavecchia_l1 && startLocation != LOCATIONS.Bracciano_l2) ||
				(selectedScene == 3 && startLocation != LOCATIONS.Piombino_l3 && startLocation != LOCATIONS.Siena_l4) ||
				(selectedScene == 4 && startLocation != LOCATIONS.Civitavecchia_l1) ||
				(selectedScene == 5 && startLocation != LOCATIONS.Piombino_l3 && startLocation != LOCATIONS.Siena_l4)) 
			{
#pragma warning disable 0162
				Debug.LogError("AWAKE - THIS SCENE CANNOT HAPPEN IN THIS LOCATION! Scene: " + selectedScene + "Location: " + startLocation);
#pragma warning restore 0162
			}
		}

        //Added topic TutorialSpecific
        if (selectedScene == 7 || selectedScene == 1)
        {
            tm.InitializeTopicManager();
        }

        rg.startLocation = startLocation;

		// string identifier of current scene to use linecodes
		s_currentScene = "S" + selectedScene;

		///Allows to Generate the same world each start
		if(levelsSeeds[(int)rg.startLocation] != 0)
		{
			rg.seed = levelsSeeds[(int)rg.startLocation];
		}

        // TUTORIAL [7]
        if (selectedScene == 7)
        {
            PaletteManager.isNightTime = true; // force nighttime for tutorial

            // activate needed topics
			ds.linecodeManager.m_gTopicManager.SetTopicTo("tutorial", true);
            ds.linecodeManager.m_gTopicManager.SetTopicTo("S7End", true);
			ds.tutorial = true;
            challenge = (int)CHALLENGES.C0_Tutorial;

			// Set after the per-location seed so the tutorial always gets its own fixed layout.
			rg.seed = tutorialSeed; // set seed for tutorial level generation
        }
		else
		{
			PaletteManager.isNightTime = false;
			ds.tutorial = false;
		}

        // set scene background and fadeout scene
        backgroundFade.fadePlane.material.mainTexture = backgrounds[(int)rg.startLocation];
        // When the postcard is skipped, the screen fades straight in; the flag is reset so the
        // next load shows the postcard again.
        if (!showPostcard)
        {
            backgroundFade.alpha = 0f;
            UIBlackFade.fadeSpeed = 0.25f;
            UIBlackFade.FadeIn();
            showPostcard = true;
        }

		//Set all the correct fonts for the epilogue text
		if (TextManager.GetInstance().needSpecialFont())
		{
			foreach(var text in epilogueCanvas.gameObject.GetComponentsInChildren<ChangeFont>(true))
			{
				text.ChangeFontToArial();
			}
		}

        // Scene 1 can be started directly at a later location; running Ending at once jumps
        // forward through the normal end-of-level path.
        if (selectedScene == 1) // scene 1 can start from other locations
        {
            if (startFromCivitavecchia) {
                StartCoroutine(Ending(LOCATIONS.Civitavecchia_l1));
            }
            else if (startFromBracciano)
            {
                StartCoroutine(Ending(LOCATIONS.Bracciano_l2));
            }
        }
	}

	public virtual void Start()
	{
		// Both checks run every 0.2 seconds rather than every frame, so topic changes lag progress
		// by up to that long.
		InvokeRepeating("AddDialoguePOI", distancePOITimeCheck, distancePOITimeCheck);
		InvokeRepeating("AddDialogueStop", distancePOITimeCheck, distancePOITimeCheck);

		ds.linecodeManager.SetUseChrisLines(useChrisLines);

		// Set scene in linecodeManager
		if(selectedScene == 7)
		{
			// The tutorial uses "S0" linecodes even though its scene index is 7.
			ds.linecodeManager.SetCurrentScene("S0");
		}
		else
		{
			ds.linecodeManager.SetCurrentScene("S" + selectedScene);
		}

		// load current level
		SetUpChallenge(challenge);

		PickMusic ();

		//Init ValroNex Input for this MissionManager
		linkToValronexInput = (ValroNexInput) GameObject.Find("LanleLiaManager").GetComponent(typeof(ValroNexInput));
		if (linkToValronexInput == null) {
			Debug.LogError("MissionManager: linkToValronexInput not found");
		}

		InitializeLevelTopics();

		// DEBUG
		Debug.Log("Level: [" + rg.LevelSelect + "]\n" + "Location: [" + startLocation + "]\n" + "Scene: [" + selectedScene + "]\n" +
			"Challenge: [" + challenge + "]\n");
	}

	public virtual void InitializeLevelTopics() {
		// load car specific topics
		ds.linecodeManager.m_gTopicManager.SetTopicTo(rg.playerCar.selectedCar.ToString(), true);
		ds.linecodeManager.m_gTopicManager.SetTopicTo("challenge" + challenge, true);
	}

	public virtual void PickMusic() {
		// Saves the global Random state and reseeds it from the clock so track choice and start
		// offset vary between runs; the saved seed is restored at the end so seeded world
		// generation is unaffected.
		int tmp = UnityEngine.Random.seed;
		UnityEngine.Random.seed = DateTime.Now.Millisecond;
		playRadio = true;
		if (challenge == (int)CHALLENGES.C0_Tutorial) {
			currentMusic = -1;
			playRadio = false;
		}
		else if (challenge == (int)CHALLENGES.C1_Dialogue) {
			currentNews = -1;
			// Random.Range with ints excludes the max, so with six tracks this picks 0 to 4 and
			// never the last track as the first one.
			currentMusic = UnityEngine.Random.Range(0, musicSoundEvents.Length - 1);
		} else currentMusic = (currentMusic + 1) % musicSoundEvents.Length;
        if (currentMusic > -1) {
			radioEmitter.Event = musicSoundEvents[currentMusic];
			radioEmitter.Lookup();
			radioEmitter.Play();
			// Starts the track at a random point in its first 40 seconds (FMOD timeline positions
			// are in milliseconds).
			int timePos = UnityEngine.Random.Range(0, 40000);
			radioEmitter.SetTimelinePosition(timePos);
		}
		UnityEngine.Random.seed = tmp;
	}

	/// <summary>
	/// Set the current challenge or the Main Level from the current scene and current location for each scene of all levels
	/// </summary>
	/// <returns></returns>
	public virtual void SelectChallenge()
	{
		if (selectedScene == 1) { // Angelo 1
            challenge = (int)CHALLENGES.C1_Dialogue;
		}
        else if (selectedScene == 2 && startLocation == LOCATIONS.Civitavecchia_l1) { // Angelo 2 - Level 1
			challenge = (int)CHALLENGES.C2_AvoidAccidents;
		}
		else if (selectedScene == 2 && startLocation == LOCATIONS.Bracciano_l2) { // Angelo 2 - Level 2
			challenge = (int)CHALLENGES.C3_RaceDuel;
		}
		else if (selectedScene == 3 && startLocation == LOCATIONS.Piombino_l3) { // Olga - Level 3
			challenge = (int)CHALLENGES.C4_TimeTrial;
		}
		else if (selectedScene == 3 && startLocation == LOCATIONS.Siena_l4) { // Olga - Level 4
			challenge = (int)CHALLENGES.C5_TailCar;	
        }
		else if (selectedScene == 4) { // Antonella
			challenge = (int)CHALLENGES.C6_RobberyStop;
		}
		else if (selectedScene == 5 && startLocation == LOCATIONS.Piombino_l3) { // Chris - Level 3
			challenge = (int)CHALLENGES.C7_PoliceChase;
		}
		else if (selectedScene == 5 && startLocation == LOCATIONS.Siena_l4) { // Chris - Level 4
			challenge = (int)CHALLENGES.C8_BigRace;
		}
		else if (selectedScene == 6) { // Edoardo
			challenge = (int)CHALLENGES.C9_HospitalStop;
		} else
		{
			Debug.LogError("SELECT CHALLENGE - THIS SCENE CANNOT HAPPEN IN THIS LOCATION! Scene: " + selectedScene + "Location: " + startLocation);
		}
	}

	/// <summary>
	/// Changes current car to the selected one.
	/// </summary>
	public virtual void SelectNewCar()
	{
		// check player selected car
		for (int i = 0; i < 12; i++) 
		{
			// get carname by enum index
			string carEnumName = Enum.GetName(typeof(CARS), i);

			// if selected and different from current one, set car
			if (ds.linecodeManager.m_gTopicManager.GetTopicValue(carEnumName + "Select", false) && SelectCar.selectedCar != i)
			{
				SelectCar.selectedCar = i;
				SelectCar.colorIndex = 0;

				break;
			}
		}

		if (ds.linecodeManager.m_gTopicManager.GetTopicValue("Renault4GTLSelect", false))
		{
			SelectCar.selectedCar = (int)CARS.Renault4GTL;
			SelectCar.colorIndex = 0;
		}

	}

	public virtual void SetUpChallenge(int challengNo)
	{
		// Shadows the static field; this method and EvaluateChallenge work only from the argument.
		CHALLENGES challenge = (CHALLENGES)challengNo;

		switch (challenge)
		{
			// DUEL - AVOIDACCIDETNS
			case CHALLENGES.C3_RaceDuel:
				// Rival choosing
				if (rg.playerCar.selectedCar == CARS.Fiat127 || 
					rg.playerCar.selectedCar == CARS.Citroen2cv || 
					rg.playerCar.selectedCar == CARS.Renault4GTL || 
					rg.playerCar.selectedCar == CARS.VolkswagenTransporter || 
					rg.playerCar.selectedCar == CARS.InnocentiMini || 
					rg.playerCar.selectedCar == CARS.PiaggioApe || 
					rg.playerCar.selectedCar == CARS.Police ||
					rg.playerCar.selectedCar == CARS.LotusEsprit)
				{
					duelChallenge.rival.selectedCar = CARS.CitroenSM;
				}
				else
				{
					duelChallenge.rival.selectedCar = CARS.LotusEsprit;
				}

                // activate rival and set correct values
				duelChallenge.rival.trafficCar = true;
                duelChallenge.rival.gameObject.SetActive(true);
				duelChallenge.rival.trafficCar = false;
				// Rival top speed is 1% below the player's, for example 200 becomes 198, which
				// makes the duel winnable by driving well.
				duelChallenge.rival.topSpeed = rg.playerCar.topSpeed - ((rg.playerCar.topSpeed) / 100);

				// set rival color
				duelChallenge.rival.SetColor(0);
                duelChallenge.rival.turnSpeedFactor = 4f;

                break;

            // TAILED CAR
            case CHALLENGES.C5_TailCar:

				// activate tail car and set correct values
				tailCarChallenge.terrorist.gameObject.SetActive(true);
				tailCarChallenge.terrorist.waypointArray = rg.splineSystem1a;
				tailCarChallenge.terrorist.direction = 1;
				tailCarChallenge.terrorist.roadLength = rg.primary_road_length;
				tailCarChallenge.terrorist.rg = rg;
				// The tail car starts 14% along the main spline, ahead of the player.
				tailCarChallenge.terrorist.currentPathPercent = 0.14f;
				car tailCarSystem = tailCarChallenge.terrorist.carSystem;

				// set correct color
				tailCarSystem.carCollider.gameObject.GetComponent<Renderer>().material.color = tailCarChallenge.carColor;

				tailCarSystem.topSpeed = rg.playerCar.topSpeed;

				// workaround to keep tail distance between tailCar and player
				rg.playerCar.minSpeed = tailCarSystem.minSpeed * 0.9f;

				// add to tailCar list of cars to trigger collisions between other cars
				List<Traffic> tmp = new List<Traffic>(rg.aiCars1a);
				tmp.Add(tailCarChallenge.terrorist);
				rg.aiCars1a = tmp.ToArray();
				tailCarChallenge.terrorist.localTraffic = rg.aiCars1a;

				break;

            // POLICE CHASE
            case CHALLENGES.C7_PoliceChase:

				// activate police car and set correct values
				policeChallenge.police.selectedCar = CARS.Police;
				policeChallenge.police.trafficCar = true;
				policeChallenge.police.gameObject.SetActive(true);
				policeChallenge.police.trafficCar = false;
				// Police are faster than the player by a factor of 1/80, for example 200 becomes
				// 202.5, so they catch up over time.
				policeChallenge.police.topSpeed = rg.playerCar.topSpeed + (rg.playerCar.topSpeed / 80);

				// play sirene sound
				policeChallenge.sirenSound.Play();

				pm.distanceBased = false;
				// Day and night here follow a fixed 130-length cycle instead of distance.
				pm.dayLength = 130;

				break;

            // STREET RACE CAR
            case CHALLENGES.C8_BigRace:
				raceChallenge.raceLights[0].SetActive(true);

				rg.playerCar.CarSetup();

				//starting traffic at the Paused situation
  				rg.playerCar.aiCar = true;
				rg.playerCar.autostart = false;

				int colorsIndex = 0;

				for (int i = 0; i < raceChallenge.racers.Length; i++)
				{
					// activate racers and set correct values
					raceChallenge.racers[i].gameObject.SetActive(true);
					raceChallenge.racers[i].topSpeed = rg.playerCar.topSpeed;

					// randomize top speed abit
					if (i == 0) {
						// Racers 0 to 2 lose 2%, about 2.2% and 2.5% of top speed; any racer from
						// index 3 up keeps the player's full speed.
						raceChallenge.racers[i].topSpeed = raceChallenge.racers[i].topSpeed - (raceChallenge.racers[i].topSpeed / 50);
					} else if (i == 1) {
						raceChallenge.racers[i].topSpeed = raceChallenge.racers[i].topSpeed - (raceChallenge.racers[i].topSpeed / 45);
					} else if (i == 2) {
						raceChallenge.racers[i].topSpeed = raceChallenge.racers[i].topSpeed - (raceChallenge.racers[i].topSpeed / 40);
					}

					// check colors index to avoid collision
					if (colorsIndex == SelectCar.colorIndex)
						colorsIndex++;

					// set correct color
					raceChallenge.racers[i].SetColor(colorsIndex);
					colorsIndex++;
				}

				// enable finish line
				raceChallenge.raceStart.SetActive(true);
				raceChallenge.raceEnd.SetActive(true);

				// move the checkpoint where it should
				raceChallenge.raceEnd.transform.position = rg.mainRoadBlocks[rg.primary_road_length - endingRoadBlocs].transform.position;
				raceChallenge.raceEnd.transform.rotation = rg.mainRoadBlocks[rg.primary_road_length - endingRoadBlocs].transform.rotation;

				// initialize race management
				raceChallenge.checkRaceEnd = (CheckRaceEnd)raceChallenge.raceEnd.GetComponent(typeof(CheckRaceEnd));

				// start race light sequence
				StartCoroutine(StartRace());

				break;
			
			// HOSPITAL STOP
			case CHALLENGES.C9_HospitalStop:
				if (rg.playerCar.selectedCar == CARS.Renault4GTL)
				{
					// Only the Renault4GTL has the body material at slot 3 recolored; other cars
					// keep their color.
					rg.playerCar.carCollider.gameObject.GetComponent<Renderer>().materials[3].color = ospitalChallenge.carColor;
				}
				break;

			// DEFAULT CASES NOT NEEDING DATA
			case CHALLENGES.C0_Tutorial:
			case CHALLENGES.C1_Dialogue:
			case CHALLENGES.C2_AvoidAccidents:
			case CHALLENGES.C4_TimeTrial:
			case CHALLENGES.C6_RobberyStop:
				break;

			// ERROR - NO CHALLENGE IN PARAM OR WRONG ONE
			default:
				Debug.LogError("No challenge selected");
				break;
		}
	}

	public virtual bool EvaluateChallenge(int challengNo)
	{
		// Challenges that always return false here have no win condition in this method; their
		// completion only counts through forceChallengeWin.
		bool success = true;
		CHALLENGES challenge = (CHALLENGES)challengNo;

		switch (challenge)
		{
			// TUTORIAL DUMMY
			case CHALLENGES.C0_Tutorial:
				success = false;
				break;

			// DIALOGUE
			case CHALLENGES.C1_Dialogue:
				success = false;
				break;

			// AVOID ACCIDENTS
			case CHALLENGES.C2_AvoidAccidents:
				success = true;
				if (collisionsCounter > collisionsChallenge.maxCollisions)
					success = false;

				break;

			// OVERTAKE DUEL
			case CHALLENGES.C3_RaceDuel:
				success = false;
				// CHeck if player has finished the path before the rival
				if (!onBranch && currentRBIndex > duelChallenge.rival.currentRBIndex-1)
				{
					success = true;
				}
                break;

			// TIMED CHALLENGE
			case CHALLENGES.C4_TimeTrial:
				success = true;
				// check if time is runned out
				timeTrialChallenge.elapsedTime += Time.deltaTime;
				if (timeTrialChallenge.elapsedTime > timeTrialChallenge.maxTime)
					success = false;
				break;

            // TAIL THE CAR
            case CHALLENGES.C5_TailCar:

				success = !tailCarChallenge.terroristLost;

				// if the tail car is having advantage, it is lost
				if (tailCarChallenge.terrorist.carSystem.currentRBIndex > rg.playerCar.currentRBIndex + tailCarChallenge.maxIndexDistance)
				{
					tailCarChallenge.terrorist.gameObject.SetActive(false);
					tailCarChallenge.terroristLost = true;
					Debug.Log("tailing lost");
				}

				// player has failed
				if ((tailCarChallenge.terrorist.transform.position - rg.playerCar.transform.position).sqrMagnitude > tailCarChallenge.maxDistanceAbs* tailCarChallenge.maxDistanceAbs)
				{
					success = false;
				}

				break;

			// PALAZZO ROBBERY STOP
			case CHALLENGES.C6_RobberyStop:
				success = false;
				break;

			// POLICE CHASE
			case CHALLENGES.C7_PoliceChase:
				success = true;

				// get player's traffic
				Traffic playerTraffic = rg.playerCar.trafficScript;

				// if police is far ahead, stop the race, player loose
				if (policeChallenge.police.currentRBIndex > 5 && policeChallenge.police.currentRBIndex > rg.playerCar.currentRBIndex && !policeChallenge.arrested)
				{
					fadeTotal.fadeDir = 1;
					policeChallenge.arrested = true;
					StartCoroutine(Arrest(playerTraffic));
				}

				if(policeChallenge.arrestDone)
				{
					success = false;

					// if the traffic has reach the end, spawn ending
					if (playerTraffic != null && playerTraffic.currentPathPercent > 0.95f)
					{
						policeChallenge.arrestDone = false;

						// stop traffic
						playerTraffic.percentsPerSecond = 0;

						// go to ending
						StartCoroutine(Ending(rg.decorationsGen.endLocation));
					}
				}

				break;

			// STREET RACE
			case CHALLENGES.C8_BigRace:
				success = true;

				// check if the player won the race
				if (raceChallenge.checkRaceEnd.raceFinished)
				{
					success = raceChallenge.checkRaceEnd.playerWon;

					// check if ending has to spawn
					// also if still racer there or player on wrong way
					for (int i = 0; i < raceChallenge.racers.Length; i++)
					{
						// Any racer past the finish threshold starts the ending even if the player
						// is behind or on a wrong branch; endingDone, set by Ending, keeps it to
						// one start.
						if (!endingDone && raceChallenge.racers[i].currentRBIndex > rg.primary_road_length - endingRoadBlocs)
						{
							// go to ending
							StartCoroutine(Ending(rg.decorationsGen.endLocation));
						}
					}
				}
				
				break;
			
			// HOSPITAL STOP 
			case CHALLENGES.C9_HospitalStop:

				// Forces the hospital block to stop the car once the location is revealed and
				// until "hospitalGo" is set.
				if(ds.linecodeManager.m_gTopicManager.GetTopicValue("edoLocationReveal", false) && 
					!ds.linecodeManager.m_gTopicManager.GetTopicValue("hospitalGo", false))
                {
					// force stop
					ospitalChallenge.hospitalStop.isStop = true;
                }

				// if player passed, force hospital passing event
				if(ds.linecodeManager.m_gTopicManager.GetTopicValue("hospitalPassed", false)) 
				{
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("ch9Start", true);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("ch9End", true);

                    // pass the edo/angelo location too
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("edoLocation", true);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("edoLocationEnd", true);

                    ds.linecodeManager.m_gTopicManager.SetTopicTo("edoAurelia", true);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("edoAureliaEnd", true);
                }
				success = false;
				break;

			// DEFAULT - NO CHALLENGE SELECTED
			default:
				Debug.LogError("No challenge selected");
				break;
		}

		return success;
	}

	public virtual IEnumerator Arrest(Traffic playerTraffic) 
	{
		// debug choice
		ds.linecodeManager.m_gTopicManager.SetTopicTo("challenge7arrested", true);

		// remove the siren sound
		policeChallenge.sirenSound.Stop();

		//now the police car is not an aicar
		policeChallenge.police.aiCar = false;

		// progressivly decrease car speed
		float time = 2f;
		// Each frame multiplies speeds by time/2, for example 0.9 at 1.8 seconds left, so they
		// fall to near zero over about two seconds; time is clamped to Epsilon so the loop ends.
		while (time > Mathf.Epsilon)
		{
			// player and police slow down
			time -= Time.deltaTime;
			if (time < Mathf.Epsilon)
				time = Mathf.Epsilon;

			policeChallenge.police.currentSpeed = policeChallenge.police.currentSpeed * time / 2;

			rg.playerCar.topSpeed = rg.playerCar.topSpeed * time / 2;
			rg.playerCar.minSpeed = rg.playerCar.minSpeed * time / 2;
			rg.playerCar.currentSpeed = rg.playerCar.currentSpeed * time / 2;
			yield return null;
		}
		policeChallenge.police.gameObject.SetActive(false);

		// fade back in
		fadeTotal.fadeDir = -1;

		// The player is switched to this car and rebuilt, then driven as traffic along the main
		// road.
		SelectCar.selectedCar = (int)CARS.LANCIA_BETA_MONTECARLO;
		rg.playerCar.breaksSound.Stop();
		rg.playerCar.dust.gameObject.SetActive(false);

		//to allow to build the correct prefab of the character car
		rg.playerCar.CarSetup();

		//definiamo i parametri della macching dentro al traffico
		rg.playerCar.trafficCar = true;
		rg.playerCar.enabled = false;
		playerTraffic.enabled = true;
		playerTraffic.spawned = false;
		playerTraffic.waypointArray = rg.splineSystem1a;
		playerTraffic.direction = 1;
		playerTraffic.percentsPerSecond = 2f;
		//set road length to Bracciano road length
		playerTraffic.roadLength = rg.primary_road_length;
		playerTraffic.rg = rg;

		//metto il traffico apposto nella strada di Bracciano
		float playerPathPercent = rg.GetTrafficPosition(true, rg.primary_road_length);
		// The traffic start point is clamped to at least 80% of the path so the post-arrest drive
		// is short.
		if (playerPathPercent < 0.8f)
		{
			playerPathPercent = 0.8f;
		}

		// remove moving decorations or they will crash random traffic
		rg.decorationsGen.animateDecoration = false;

		playerTraffic.currentPathPercent = playerPathPercent;

		policeChallenge.arrestDone = true;

		StopMusic();
	}

	public virtual IEnumerator StartRace() {
		// wait untilt the playes is on the Roadblock before stop
		yield return new WaitForSeconds(1f);

		// turn on first lights
		raceChallenge.raceLights[1].SetActive(true);
		raceChallenge.lightsSound.Play();

		// wait
		yield return new WaitForSeconds(1f);

		// turn on second lights
		raceChallenge.raceLights[2].SetActive(true);
		raceChallenge.lightsSound.Play();

		// wait
		yield return new WaitForSeconds(1f);

		// turn on thrird lights
		raceChallenge.raceLights[3].SetActive(true);
		raceChallenge.lightsSound.Play();

		// wait
		yield return new WaitForSeconds(1f);

		// START -Turn on green lights and hide red lights
		raceChallenge.raceLights[4].SetActive(true);
		raceChallenge.raceLights[0].SetActive(false);
		raceChallenge.raceLights[1].SetActive(false);
		raceChallenge.raceLights[2].SetActive(false);
		raceChallenge.raceLights[3].SetActive(false);

		raceChallenge.startSound.Play();
		rg.playerCar.aiCar = false;
		rg.playerCar.autostart = true;

        for (int i = 0; i < raceChallenge.racers.Length; i++)
        {
            raceChallenge.racers[i].autostart = true;
        }
    }

	public virtual void addPOI(Decoration newPOI)
	{
		pointsOfInterest.Add(newPOI);
	}

	public virtual void addStop(RoadBlock newStop)
	{
		stopBlocks.Add(newStop);

        // Every added stop goes through this; only the hospital stop in challenge 9 does anything
        // here.
        StartCoroutine(CheckHospital(newStop));
	}

    public virtual IEnumerator CheckHospital(RoadBlock newStop)
    {
        if (challenge == (int)CHALLENGES.C9_HospitalStop && newStop.stopTopic == "hospital")
        {
            ospitalChallenge.hospitalStop = newStop;

            // The hospital stop stays active for 40 seconds after it is added, then stops blocking
            // the car.
            yield return new WaitForSeconds(40f);
            newStop.isStop = false;
            yield break;
        }
    }

	///FOR DEBUG
	public virtual void NextLanguage()
	{
		string currLang = TextManager.GetInstance().currLang;

		// Cycles through en, it, sp, fr; any other code is left unchanged.
		if (currLang == "en")
			currLang = "it";
		else if (currLang == "it")
			currLang = "sp";
		else if (currLang == "sp")
			currLang = "fr";
		else if (currLang == "fr")
			currLang = "en";

		TextManager.GetInstance().currLang = currLang;

		// update text
		ds.linecodeManager.UpdateLanguage();
	}

	public virtual void Update ()
	{
        // Check Current RoadBlock, Set current RB index if not null, this can happen when the game is starting
        if (rg.playerCar.currentRoadBlock)
		{
			currentRB = rg.playerCar.currentRoadBlock;
			onBranch = currentRB.isBranch;
			currentRBIndex = currentRB.blockIndex;
        }

        // Check if car has stopped at RoadBlock - DIALOGUE STOP EVENT
        if (rg.playerCar.stoppedAtBlock && !inCarStopDialogue)
		{
			StartCoroutine(CarStopDialogue());
		}

		// CHECK ENDING
		if(!endingDone)
		{
			// Check main road - this value is preset per scene's level to avoid load next level before the end of the scene
            if (!onBranch && currentRBIndex > rg.primary_road_length- endingRoadBlocs)
			{
				StartCoroutine(Ending(rg.decorationsGen.endLocation));
			}

			// Check branch road
			if (onBranch && currentRBIndex > rg.secondary_road_length - endingRoadBlocs)
			{
				StartCoroutine(Ending(rg.decorationsGen.secondaryLocation));
			}
		}

		
		// Check ambience sounds
		if(playAmbience)
		{
			// check if we are in the tutorial level, play rome night then
			if (challenge == (int)CHALLENGES.C0_Tutorial) {
				if (!ambienceRomeNight.IsPlaying())
				{
					ambienceRomeNight.Play();
                }
			}
			// all other levels
			else {
				// play sea
				float roadProgress = ((1.0f) * currentRBIndex) / rg.primary_road_length;
				bool waterCheck = (roadProgress > rg.waterStart && roadProgress < rg.waterEnd);
				if (onBranch) {
					waterCheck = false; // we're never in water on a branch
				}
				 
				if (waterCheck)
				{
					if (!ambienceCoast.IsPlaying()) {
						ambienceCoast.Play();
						ambienceVillage.Stop();
						ambienceRomeDay.Stop();
					}
				}
				else
				{
					// play rome day during teh first level, village for other levels
					if (challenge == (int)CHALLENGES.C1_Dialogue)
					{
						if (!ambienceRomeDay.IsPlaying()) {
							ambienceRomeDay.Play();
							ambienceCoast.Stop();
						}
					}
					else
					{
						if (!ambienceVillage.IsPlaying()) {
							ambienceVillage.Play();
							ambienceCoast.Stop();
						}
					}
				}
			}
		}

        // Evaluate the current challenge
        if(!endingDone)
        {
        	challengeWin = EvaluateChallenge(challenge);
        }

		// Change the radio when the current track has ended
		if (playRadio && !radioEmitter.IsPlaying()) {
			StartCoroutine("ChangeMusic", true);
		}

		// DEBUG COMMANDS (holding shift)
                if (Debug.isDebugBuild) {

                	if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {

				// Language
				if (Input.GetKeyDown (KeyCode.O)) {
					NextLanguage();
				}

				// RETRY LEVEL
				if (Input.GetKeyDown (KeyCode.R)) {
					// nextLevel keeps the current static scene and challenge through the reload.
					nextLevel = true;
					SceneManager.LoadScene(SceneManager.GetActiveScene().name);
				}

				// NEXT LEVEL
				if (Input.GetKeyDown (KeyCode.N)) {
					nextLevel = true;
					NextScene();
					SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
				}

				// NEXT ENDING - BRACCIANO
				if (Input.GetKeyDown (KeyCode.B))
				{
					StartCoroutine(Ending(rg.decorationsGen.endLocation));
				}

				// NEXT ENDING - SPECIAL ENDINIG
				if (Input.GetKeyDown (KeyCode.S))
				{
					StartCoroutine(Ending(rg.decorationsGen.secondaryLocation));
				}

				// ENDING B
				if (Input.GetKeyDown (KeyCode.Alpha1)) {
					ds.linecodeManager.m_gTopicManager.SetTopicTo("endingB", true);
					ds.linecodeManager.m_gTopicManager.SetTopicTo(s_currentScene + "End", true);
				}

				// TOGGLE DIALOGUE DEBUG
				if (Input.GetKeyDown (KeyCode.E)) {
					ds.dialogueDebug = !ds.dialogueDebug;
				}

				// END CURRENT SCENE
				if (Input.GetKeyDown (KeyCode.L))
				{
                    ds.linecodeManager.m_gTopicManager.SetTopicTo(s_currentScene + "End", true);
				}

				//DEBUG
				if (Input.GetKeyDown (KeyCode.D)) {
					debugDialogue = true;
				}

				// FORCE CHALLENGE WIN
				if (Input.GetKeyDown (KeyCode.C)) {
					forceChallengeWin = true;
					ds.linecodeManager.m_gTopicManager.SetTopicTo("edoLocationReveal", true);
				}
                //Debug Show and Hide Diaog Text [w/q]
                if (Input.GetKeyDown(KeyCode.W))
                {
                    ds.SetDialogSystemVisible(true, false, true);
                }
                if (Input.GetKeyDown(KeyCode.Q))
                {
                    ds.SetDialogSystemVisible(false, false, true);
                }

                // DEBUG SHOW FPS COUNTER
                if (Input.GetKeyDown (KeyCode.F)) {
					FPSCounter.SetActive(true);
				}

				// CHANGE RADIO
				if (Input.GetKeyDown (KeyCode.M)) {
					StartCoroutine("ChangeMusic", true);
				}
			}
		}
	}

	public virtual IEnumerator CarStopDialogue() {
		inCarStopDialogue = true;

		// lower music volume
		int musicVolume = GameClass.musicVolume;
		// Music drops to half while stopped; with musicVolume 4, it goes from 0.8 to 0.4, as the
		// level runs from 0 to 5.
		FMODIntegration.SetMusicVolume(1.0f * (musicVolume / 2.0f) / 5f);

		string stopTopic = rg.playerCar.stoppedAtBlock.stopTopic;
		ds.linecodeManager.m_gTopicManager.SetTopicTo(stopTopic + "Stop", true);

		// EXIT ANIMATION CHARACTER
		if (stopTopic == "bank" || stopTopic == "hospital") {
			// Exit animation and back to normal
			ds.linecodeManager.m_gTopicManager.SetTopicTo("portraitExit", true);
			StartCoroutine(ds.expressionsManager.SpriteExit());
		}

		// TOBACCO
		if (selectedScene == 7 && stopTopic == "tobacco")
		{
			ds.SetDialogSystemVisible(true, true, true);
		}


		// NIGHTCLUB
		if (selectedScene == 7 && stopTopic == "disco")
		{
			// fadeout, stop player and whole dialogue system
			UIBlackFade.fadeSpeed = 0.25f;
			UIBlackFade.FadeOut();

			rg.playerCar.enabled = false;

			ds.StopCoroutine("UpdateBothConversations");
			ds.SetDialogBalloonsVisible(false, false);
			ds.enabled = false;

			yield return new WaitForSeconds(5f);

			rg.playerCar.StopAllSounds();
            StopAllMusic();

            // NextScene turns 7 into 1 so SelectChallenge picks the first story challenge for the
            // next load.
            NextScene();
			SelectChallenge();

            // fade out world
            StartCoroutine(FMODIntegration.FadeOutWorldVolume(7f));

			Credits.showCredits = false;
			TitleSequenceManager.showTitles = true;

            // player has finished the tutorial level
            SaveMap.SetBool ("tutorialPlayed", true);
			GameObject.Find ("LanleLiaManager").GetComponent<SaveManager> ().Save ();

			SceneManager.LoadScene("CREDITS");
			yield break;
		}

        /// HITCHKICKERS stuff
        // codice per andare ad aumentare gli hitcher salvati
        if (stopTopic.StartsWith("hitch")) // hitchers fps
        {
            // save hitcher for future stats
            SaveMap.SetBool(stopTopic, true);

            // update epic stats
            int hitcherCounter = 0;
            // Counts saved hitchhikers "hitch1" to "hitch6"; the trophy unlocks when all six are
            // saved.
            for (var i = 0; i < 6; i++)
            {
                if (SaveMap.GetBool("hitch" + (i + 1), false))
                {
                    hitcherCounter += 1;
                }
            }
            GameObject.FindObjectOfType<ValroNexEpicManager>().SetStat("HITCHHIKERS", hitcherCounter);
            if(hitcherCounter == 6) // all hitchhikers picked up
            {
                GameObject.Find("LanleLiaManager").GetComponent<TrophyManager>().UnlockTrophy(20);
            }
        }

        // wait until the stop is over
        while (!ds.linecodeManager.m_gTopicManager.GetTopicValue(stopTopic + "Go", false))
        {
            yield return null;
        }

        // remove and hide all stops
        String topicName = stopTopic;
        // Every stop with this topic is cleared, not only the one reached, so the same stop cannot
        // trigger twice.
        for (int i = 0; i < stopBlocks.Count; i++)
        {
        	if (stopBlocks[i].stopTopic == topicName)
            {
        		stopBlocks[i].stopTopic = "";
                stopBlocks[i].isStop = false;

                // hide Hitchikers
                HitchHiker h = stopBlocks[i].gameObject.GetComponentInChildren<HitchHiker>();
        		if(h != null)
        		{
        			h.gameObject.SetActive(false);
        		}
        	}
        }

        FMODIntegration.SetMusicVolume(1.0f * (musicVolume) / 5f);

        // not blocked anymore
        rg.playerCar.stoppedAtBlock = null;
        inCarStopDialogue = false;
    }

	public virtual void AddDialoguePOI()
	{
		Decoration decoToRemove = null;

		// At most one passed decoration is removed per call; others passed at the same time are
		// removed on later calls.
		for (int i = 0; i < pointsOfInterest.Count; i++)
		{
			RoadBlock decorationRB = pointsOfInterest[i].assignedToRoadblock;

			if (onBranch == decorationRB.isBranch)
			{
				//decoration passed, add topic xPassed, which can be used in dialogues, and remove it
				if (currentRBIndex > decorationRB.blockIndex)
				{
					ds.linecodeManager.m_gTopicManager.SetTopicTo(pointsOfInterest[i].pointOfInterest + "Passed", true);
					decoToRemove = pointsOfInterest[i];
				}
                //decoration is near
                else if (currentRBIndex > decorationRB.blockIndex - distancePOIDialogue/2) {
					ds.linecodeManager.m_gTopicManager.SetTopicTo(pointsOfInterest[i].pointOfInterest, false);
				}
				//decoration is coming
				else if (currentRBIndex > decorationRB.blockIndex - distancePOIDialogue)
				{
					ds.linecodeManager.m_gTopicManager.SetTopicTo(pointsOfInterest[i].pointOfInterest, true);
					ds.SetLastLineBeforeStop();
				}
			}
		}

		if (decoToRemove != null)
			pointsOfInterest.Remove(decoToRemove);
	}

	public virtual void AddDialogueStop()
	{
		// Stops are never removed here, so a passed stop keeps setting its "Passed" topic on every
		// check.
		for (int i = 0; i < stopBlocks.Count; i++)
		{
			if (onBranch == stopBlocks[i].isBranch)
			{
				// already passed
				if (currentRBIndex > stopBlocks[i].blockIndex)
				{
					ds.linecodeManager.m_gTopicManager.SetTopicTo(stopBlocks[i].stopTopic + "Passed", true);
				}
				else if (currentRBIndex > stopBlocks[i].blockIndex - distancePOIDialogue/2)
					ds.linecodeManager.m_gTopicManager.SetTopicTo(stopBlocks[i].stopTopic, false);
				else if (currentRBIndex > stopBlocks[i].blockIndex - distancePOIDialogue)
					ds.linecodeManager.m_gTopicManager.SetTopicTo(stopBlocks[i].stopTopic, true);
			}
		}
	}
		
	//Simple method for passing to the next main scene
	public virtual void NextScene()
	{
		//se stiamo nella scena del tutorial passiamo a Angelo
		if (selectedScene == 7)
		{
			selectedScene = 1;
		}
		//se stiamo in Angelo1 e la macchina è definitivamente
		else if (selectedScene == 1 && ds.linecodeManager.m_gTopicManager.GetTopicValue("switchAngelo", false))
		{
			selectedScene = 4;
		}
		//se siamo in Angelo2 o Antonella passiamo a Edo
		else if ((selectedScene == 4 || selectedScene == 2) 
			&& ds.linecodeManager.m_gTopicManager.GetTopicValue("switchEdoardo", false))
		{
			selectedScene = 6;
		}
		else 
		{
			selectedScene++;
		}

		//CHECK PER KEY OF S6
		if (selectedScene > 6)
		{
			selectedScene = 1;
		}
	}

    // Ending
    public virtual IEnumerator Ending(LOCATIONS newLocation)
    {
		// Set first so Update stops calling Ending and EvaluateChallenge on later frames; without
		// it a new Ending coroutine would start every frame past the end threshold.
		endingDone = true;

		//add time to stats - time counts the timeSceneLoaded... use cumulative timer for game time
		completionTime += Time.timeSinceLevelLoad;

		//Start fadeout and stop player input
		backgroundFade.fadePlane.material.mainTexture = backgrounds[(int)newLocation];

		// START CUTSCENE
		ds.cutscene = true;
		blackFade.fadeOut();
		rg.playerCar.disabledCarInput = true;
		// stop the car while the screen fades out
		StartCoroutine(rg.playerCar.StopForCutscene(3.0f / blackFade.fadeSpeed));
		StartCoroutine(rg.playerCar.FocusEngine());

		// SAVE TO SAVEMAP - SAVING IT LATER WHEN RETURNING TO THE MAIN MENU
		if (newLocation == LOCATIONS.Bracciano_l2)
		{
			SaveMap.SetBool("reachedBracciano", true);
		}
		else if (newLocation == LOCATIONS.Civitavecchia_l1)
		{
			SaveMap.SetBool("reachedCivitavecchia", true);
		}

		// Set Challenge complete topic if player won
		if (challengeWin || forceChallengeWin) {
			ds.linecodeManager.m_gTopicManager.SetTopicTo("challenge" + challenge + "Complete", true);
		}

		// Scene Index
		string s_currentScene = "S" + selectedScene;
		ds.linecodeManager.m_gTopicManager.SetTopicTo(s_currentScene, true);
		// Location node
		ds.linecodeManager.m_gTopicManager.SetTopicTo(DecorationsGenerator.LOCATIONS_string[(int)newLocation], true);
		// Set the next Location as "S0" thit allows the new Scene to carry the dialogues to the new Scene "S#" 
		// the topic "S0End" have to wait to be toggled "true" and the game is set to check is the topic is true or false
		// for having nice transition between one scene and the other respect to this middle step we have just added [S0]
		while (!ds.TrySetCurrentScene("S0")) { yield return null; }

		//Sound stuff
		rg.playerCar.PlayDoorSound();
		// Hidden in every ending, so a police car from a chase cannot stay in the cutscene.
		policeChallenge.police.gameObject.SetActive(false);
		StopAllMusic();
		StopCoroutine("ChangeMusic");
		cutsceneBG.Play();
        StartCoroutine(FMODIntegration.FadeOutWorldVolume(4f));

        // waiting for dialogues to finish, stopping GFX Cutscene
        backgroundFade.fadeDir = 1;
		ds.doGFXCutscene();
		ds.Reset();
		// Waits for the scene's "End" topic and for printing to finish; the second loop below
		// covers a line that starts printing after the topic is set.
		while (!ds.linecodeManager.m_gTopicManager.GetTopicValue(s_currentScene + "End", false) || ds.IsStillPrinting())
		{
			yield return null;
		}

		while (ds.IsStillPrinting()) {
			yield return null;
		}

		// END CUTSCENE
		rg.playerCar.StopAllSounds();

		//Set scene change and move on to next scenario
		nextLevel = true;
		// NextScene reads switch topics from the current dialogue state, so it must run before
		// SelectChallenge, which reads the new selectedScene and startLocation.
		NextScene();
		// startLocation is static, so it survives the scene reload; Awake copies it into
		// rg.startLocation because nextLevel skips reading it from rg.
		startLocation = newLocation;

		if (startLocation != LOCATIONS.Viareggio_l5)
		{
			// player select a new car, if new level is not ending
			SelectNewCar();
		}

		// Set challenge for the new level
		SelectChallenge();
		cutsceneBG.Stop();

		if (startLocation != LOCATIONS.Viareggio_l5)
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		else
		{
			string topicEndingName = null;
			// Scans endings 1 through ENDINGS_NUM; if several ending topics are true, the highest
			// index wins, and if none is, selectedEnding keeps its earlier value.
			for (int i = 1; i < ENDINGS_NUM+1; i++) 
			{
				topicEndingName = "ending" + GetCharForNumber (i);

				if (ds.linecodeManager.m_gTopicManager.GetTopicValue (topicEndingName, false)) 
				{
					selectedEnding = i;
					Debug.Log (topicEndingName);
				}
			}

			ds.endGame = true;
			ds.enabled = false;

			//Fade OUt and do the Epilogue
			fadeTotal.fadeDir =  1;
			yield return new WaitForSeconds(3f);
			yield return StartCoroutine(DoEpilogue(selectedEnding));

			//show credits after epilogue 
			Credits.showCredits = true;
			TitleSequenceManager.showTitles = false;

			SceneManager.LoadScene("CREDITS");
		}
	}

	public virtual IEnumerator DoEpilogue(int sEnding)
	{
		fadeTotal.fadeDir = -1;
		ds.SetDialogSystemVisible(false, true, true);

		backgroundFade.fadeDir = 1;
        UIBlackFade.fadeSpeed = 1f;
        UIBlackFade.FadeIn();

        epilogueCanvas.gameObject.SetActive(true);

        epilogueText.enabled = false;
        epilogueImageShadow.enabled = false;
        string s_epilogue = "";

        // Shows exactly two epilogue pages, with text keys like "ENDING_A1" and "ENDING_A2".
        for (int i = 1; i < 3; i++)
        {
            backgroundFade.fadePlane.material.mainTexture = null;

            s_epilogue = "ENDING_" + GetCharForNumber(sEnding) + i;
            epilogueText.text = TextManager.GetInstance().GetText(s_epilogue);
            // Epilogues are 1-based by ending and backgrounds 0-based by page, so ending 1 page 1
            // reads epilogues[0].backgrounds[0]; selectedEnding 0 would throw here.
            epilogueImage.texture = epilogues[sEnding-1].backgrounds[i-1];

            yield return new WaitForSeconds(3f);

            // Fade Background and text in
            StartCoroutine(FadeIn(epilogueImageShadow));
            StartCoroutine(FadeInText(epilogueText));
            epilogueImageShadow.enabled = true;
			epilogueText.enabled = true;

			//wait for the correct time to read the epilogue else wait the player to select the part

			//global variables
			float timeForEpilogue = 14f;

			//setup total time
			float elapsedTIme = 0f;

			//wait the correct time for reading the epilogue
			while (elapsedTIme < timeForEpilogue && !linkToValronexInput.TriggeredAccelerate())
			{
				elapsedTIme += Time.deltaTime;
				yield return null;
			}

            // faded out and in
            UIBlackFade.fadeSpeed = 1f;
            UIBlackFade.FadeOut();
            yield return new WaitForSeconds(2f);


            epilogueImageShadow.enabled = false;
            epilogueText.enabled = false;
            UIBlackFade.FadeIn();
		}
    }

    public virtual IEnumerator FadeIn (Graphic uiComponent) {
		float alpha = 0f;
		float fadeSpeed = 2f;

		uiComponent.color = new Color(uiComponent.color.r, uiComponent.color.g, uiComponent.color.b, alpha);
		// Alpha rises at 2 per second, reaching full opacity in about half a second; the last step
		// can go slightly above 1.
		while (alpha < 1f) {
			alpha += fadeSpeed * Time.deltaTime;
            uiComponent.color = new Color(uiComponent.color.r, uiComponent.color.g, uiComponent.color.b, alpha);
            yield return null;
		}
	}

	public virtual IEnumerator FadeInText (TextMeshProUGUI uiComponent) {
        float alpha = 0f;
        float fadeSpeed = 2f;

        uiComponent.color = new Color(uiComponent.color.r, uiComponent.color.g, uiComponent.color.b, alpha);
        while (alpha < 1f)
        {
            alpha += fadeSpeed * Time.deltaTime;
            uiComponent.color = new Color(uiComponent.color.r, uiComponent.color.g, uiComponent.color.b, alpha);
            yield return null;
        }
    }

    public virtual string GetCharForNumber(int i)
    {
        // Index 0 maps to "DEBUG" and 1 to 16 map to "A" to "P", so valid input is 0 to 16;
        // anything else throws IndexOutOfRangeException.
        return new[] { "DEBUG", "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P" }[i];
    }

    public virtual void OnDestroy () {
		StopAllMusic();
	}

	public virtual void StopAllMusic () {
		radioEmitter.Stop();
		playRadio = false;
		cutsceneBG.Stop();

		playAmbience = false;
		ambienceCoast.Stop();
		ambienceVillage.Stop();
		ambienceRomeDay.Stop();
		ambienceRomeNight.Stop();
	}

	public virtual void StopMusic () {
		radioEmitter.Stop();
		playRadio = false;
		cutsceneBG.Stop();
	}

    public virtual IEnumerator ChangeMusic(bool endTrack)
    {
        // Non-short-circuit OR, so both sides are always evaluated. A manual change runs only once
        // per level, through changedMusic, while an end-of-track change always runs.
        if (!changedMusic | endTrack)
        {
            if (!endTrack)
            {
                changedMusic = true;
            }
            // playRadio is cleared while the station jingle plays so Update does not start another
            // ChangeMusic when it sees the emitter idle.
            playRadio = false;
            radioEmitter.Stop();
            radioEmitter.Event = musicChangeStationSoundEvent;
            radioEmitter.Lookup();
            radioEmitter.Play();

            while (radioEmitter.IsPlaying())
            {
                yield return null;
            }

            radioEmitter.Stop();
            bool news = false;
            if (UnityEngine.Random.value < playNewsPercent)
            {
                news = true;
                // The first news pick excludes the last item because the int Range max is
                // exclusive; after that the index cycles through all four.
                if (currentNews == -1) currentNews = UnityEngine.Random.Range(0, radioNewsEvents.Length - 1);
                else currentNews = (currentNews + 1) % radioNewsEvents.Length;
            }
            else currentMusic = (currentMusic + 1) % musicSoundEvents.Length;

            if (news)
            {
                radioEmitter.Event = radioNewsEvents[currentNews];
                radioEmitter.Lookup();
                radioEmitter.Play();
                int timePos = UnityEngine.Random.Range(0, 15000);
                radioEmitter.SetTimelinePosition(timePos);
            }
            else
            {
                radioEmitter.Event = musicSoundEvents[currentMusic];
                radioEmitter.Lookup();
                radioEmitter.Play();
                int timePos = UnityEngine.Random.Range(0, 40000);
                radioEmitter.SetTimelinePosition(timePos);
            }

            // Radio is marked playing again only after the new event has started, which re-arms
            // the end-of-track check in Update.
            playRadio = true;
		}
        yield break;
	}
}
