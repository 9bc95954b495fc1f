/*
 * Drives one car over the generated road blocks in one of three modes chosen by aiCar and
 * trafficCar: player car, AI rival, or traffic car. Awake builds the body, driving values and
 * sounds from CARPROPERTIES through CarSetup, and Start links the input and vibration managers.
 * Each Update, GetTrack raycasts down to find the road block and detect hits, the steering methods
 * turn desiredDirection and pull realDirection toward it or toward the track, Go moves along
 * realDirection and RotateGFX turns the body. Speed changes run in coroutines guarded by
 * increasingSpeed, while collisionNow marks a crash recovery and stoppingCar a parked stop or
 * cutscene halt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using LanleLia.Controller;
using LanleLia.Save;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public partial class car : MonoBehaviour
{
	/// <summary>
	/// Checked before trafficCar in Update, so an AI car never runs the traffic branch; when both
	/// flags are false the player drives the car.
	/// </summary>
	public bool aiCar;

	public bool trafficCar;

	public CARS selectedCar;

	/// <summary>
	/// Indexed by the carSoundType of the chosen CARPROPERTIES, as are the stop, door, engine and
	/// NPC engine arrays below, so each needs one entry per sound type in the same order.
	/// </summary>
	private string[] startSoundEvents = new string[4]
	{
		"event:/Cars/Large/large_start",
		"event:/Cars/Medium/medium_start",
		"event:/Cars/Small/small_start",
		"event:/Cars/Sporty/sporty_start"
	};

	private string[] stopSoundEvents = new string[4]
	{
		"event:/Cars/Large/large_stop",
		"event:/Cars/Medium/medium_stop",
		"event:/Cars/Small/small_stop",
		"event:/Cars/Sporty/sporty_stop"
	};

	private string[] doorSoundEvents = new string[4]
	{
		"event:/Cars/Large/large_doorOpenClose",
		"event:/Cars/Medium/medium_doorOpenClose",
		"event:/Cars/Small/small_doorOpenClose",
		"event:/Cars/Sporty/sporty_doorOpenClose"
	};

	private string[] engineSoundEvents = new string[4]
	{
		"event:/Cars/Large/large_engine",
		"event:/Cars/Medium/medium_engine",
		"event:/Cars/Small/small_engine",
		"event:/Cars/Sporty/sporty_engine"
	};

	private string[] engineNPCSoundEvents = new string[4]
	{
		"event:/Cars/Large/large_engineNPC",
		"event:/Cars/Medium/medium_engineNPC",
		"event:/Cars/Small/small_engineNPC",
		"event:/Cars/Sporty/sporty_engineNPC"
	};

	/// <summary>
	/// The fifth entry can be drawn only when the selected car is LANCIA_BETA_MONTECARLO; other
	/// cars pick among the first four.
	/// </summary>
	private string[] hornSoundEvents = new string[5]
	{
		"event:/Cars/Large/large_horn",
		"event:/Cars/Medium/medium_horn",
		"event:/Cars/Small/small_horn",
		"event:/Cars/Sporty/sporty_horn",
		"event:/Cars/Extra/aurelia_horn"
	};

	/// <summary>
	/// Consumed by the first Update, which starts one IncreaseSpeed ramp and clears it.
	/// </summary>
	public bool autostart = true;

	public CARPROPERTIES[] carsProperties;

	public float topSpeed;

	public float minSpeed;

	public float accelTime;

	public float decelTime;

	public float topTurnSpeed;

	[Tooltip("15 to increase")]
	public float grip;

	[Tooltip("8 to increase")]
	public float correction;

	public Vector3 realDirection;

	public Vector3 desiredDirection;

	public float currentSpeed;

	public float currentTurnSpeed;

	/// <summary>
	/// Divides currentSpeed to give SnapToTrack's pull rate off straight blocks; on straights a
	/// fixed divisor of 2 is used instead.
	/// </summary>
	public float turnSpeedFactor;

	public ParticleSystem dust;

	/// <summary>
	/// Slip angle in degrees between desiredDirection and realDirection below which Effects emits
	/// no dust; it must stay under 90 because Effects divides by 90 minus it.
	/// </summary>
	public int dustAngle;

	[HideInInspector]
	public Transform[] collisionPoints;

	[HideInInspector]
	public GameObject currentTrack;

	[HideInInspector]
	public RoadBlock currentRoadBlock;

	[HideInInspector]
	public int currentRBIndex;

	[HideInInspector]
	public bool onBranch;

	[HideInInspector]
	public RoadBlock stoppedAtBlock;

	/// <summary>
	/// The current block's middle points; SnapToTrack and SolveCollision aim at the nearest of
	/// them.
	/// </summary>
	[HideInInspector]
	public Transform[] currentTrackPoints;

	public LayerMask roadLayerMask;

	public LayerMask collisionsLayerMask;

	public LayerMask carsLayerMask;

	/// <summary>
	/// True while SolveCollision steers the car back onto the road; IncreaseSpeed reads it to end a
	/// player's ramp.
	/// </summary>
	public bool collisionNow;

	/// <summary>
	/// Set while an IncreaseSpeed ramp runs; callers check it so that only one ramp is started at a
	/// time.
	/// </summary>
	public bool increasingSpeed;

	public BoxCollider carCollider;

	public GameObject currentCar;

	public Transform[] frontWheels;

	public Light carLights;

	public bool disabledCarInput;

	public RoadGenerator rg;

	public Traffic trafficScript;

	public StudioEventEmitter engineSound;

	public StudioEventEmitter engineTrafficSound;

	public StudioEventEmitter startSound;

	public StudioEventEmitter doorSound;

	public StudioEventEmitter stopSound;

	public StudioEventEmitter breaksSound;

	public StudioEventEmitter hornSound;

	public StudioEventEmitter crashSound;

	public StudioEventEmitter crashCarSound;

	public StudioEventEmitter sirenSound;

	public AudioClip[] sorpaClips;

	public AnimationCurve crashAnimCurve;

	public AnimationCurve carCrashAnimCurve;

	private ControllerManager linkToControllerManager;

	private ValroNexInput linkToValronexInput;

	private float mouseSensitivity;

	public ParticleSystem kineticLines;

	public Material kineticLinesNightMaterial;

	[HideInInspector]
	private CARPROPERTIES thisCarProperties;

	public bool selectingCar;

	/// <summary>
	/// The eight collider corners computed by SetCollisionPoints, kept for the gizmo drawing.
	/// </summary>
	private Vector3[] markers = new Vector3[8];

	/// <summary>
	/// Static, so it is shared by every car; any acceleration or steering input from the player
	/// sets it false.
	/// </summary>
	public static bool notGameAchievement = true;

	/// <summary>
	/// While true, Update's player branch skips steering and moving, and Effects shows no dust.
	/// </summary>
	private bool stoppingCar;

	private float AvoidTime;

	/// <summary>
	/// Loop counter of GetTrack, holding the index of the collision point being tested.
	/// </summary>
	private int hitTries;

	private car rivalCar;

	private float timeToChallenge = 1f;

	/// <summary>
	/// Seconds the terrorist car has been seen ahead in ChallengeTraffic; the duel starts once it
	/// passes timeToChallenge.
	/// </summary>
	private float rivalCounter;

	public virtual void Awake()
	{
		realDirection = Vector3.forward;
		desiredDirection = Vector3.forward;
		CarSetup();
		// SwitchToAI clears trafficCar, so a car flagged as both runs as AI.
		if (aiCar)
		{
			SwitchToAI();
		}
		if (!aiCar && !trafficCar && startSound != null)
		{
			startSound.Play();
			kineticLines.gameObject.SetActive(true);
		}
	}

	public virtual void Start()
	{
		// Both links come from the object named LanleLiaManager; input checks and vibration calls
		// in later methods need them set.
		linkToControllerManager = (ControllerManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(ControllerManager));
		linkToValronexInput = (ValroNexInput)GameObject.Find("LanleLiaManager").GetComponent(typeof(ValroNexInput));
		// Defaults to 1 when no sensitivity was saved.
		mouseSensitivity = SaveMap.GetFloat("MouseSensitivity", 1f);
	}

	public virtual void SwitchToAI()
	{
		trafficCar = false;
	}

	public virtual void PlayDoorSound()
	{
		doorSound.Play();
	}

	public virtual void OnDestroy()
	{
		StopAllSounds();
	}

	public virtual void StopAllSounds()
	{
		engineSound.Stop();
		engineTrafficSound.Stop();
		stopSound.Stop();
		startSound.Stop();
		breaksSound.Stop();
		breaksSound.SetParameter("load", 0f);
		doorSound.Stop();
		hornSound.Stop();
		sirenSound.Stop();
	}

	/// <summary>
	/// Raises the engine focus parameter by Time.deltaTime over two seconds per frame; the last
	/// value written is just below 1.
	/// </summary>
	public virtual IEnumerator FocusEngine()
	{
		float focus = 0f;
		float focusTime = 2f;
		while (focus < 1f)
		{
			engineSound.SetParameter("focus", focus);
			focus += Time.deltaTime / focusTime;
			yield return null;
		}
	}

	public virtual void SetColor(int colorsIndex)
	{
		// Out-of-range indices fall back to the last colour: with five colours, index 7 becomes 4.
		if (colorsIndex >= thisCarProperties.carColors.Length)
		{
			colorsIndex = thisCarProperties.carColors.Length - 1;
		}
		// Only the material slots listed in alternateMaterialIndex are tinted, all with the same
		// colour.
		for (int i = 0; i < thisCarProperties.alternateMaterialIndex.Length; i++)
		{
			thisCarProperties.carBodyRenderer.materials[thisCarProperties.alternateMaterialIndex[i]].color = thisCarProperties.carColors[colorsIndex];
		}
	}

	public virtual void SetCollisionPoints(BoxCollider thisCarCollider)
	{
		Vector3 center = thisCarCollider.center;
		Vector3 halfSize = thisCarCollider.size * 0.5f;
		// Bit 0 of i flips x, bit 1 flips y and bit 2 flips z, so markers[0] is the (+x,+y,+z)
		// corner, markers[4] (+x,+y,-z), markers[5] (-x,+y,-z) and markers[7] (-x,-y,-z).
		for (int i = 0; i < 8; i++)
		{
			Vector3 corner = halfSize;
			corner.Scale(new Vector3(((i & 1) == 0) ? 1 : (-1), ((i & 2) == 0) ? 1 : (-1), ((i & 4) == 0) ? 1 : (-1)));
			Vector3 cornerPosition = center + corner;
			markers[i] = cornerPosition * thisCarCollider.transform.parent.localScale.x;
		}
		Vector3 offset = thisCarCollider.transform.parent.localPosition + thisCarCollider.transform.localPosition;
		// The five points sit 0.5 up: 0 at the front centre, 1 front left, 2 front right, 3 back
		// right and 4 back left, using +z as the front.
		collisionPoints[0].localPosition = new Vector3(0f, 0.5f, markers[0].z) + offset;
		collisionPoints[1].localPosition = new Vector3(markers[7].x, 0.5f, markers[0].z) + offset;
		collisionPoints[2].localPosition = new Vector3(markers[4].x, 0.5f, markers[0].z) + offset;
		collisionPoints[3].localPosition = new Vector3(markers[4].x, 0.5f, markers[5].z) + offset;
		collisionPoints[4].localPosition = new Vector3(markers[7].x, 0.5f, markers[5].z) + offset;
		// Scaling includes the offset and height, pushing the points outward: AI cars by 1.5, so
		// they detect hits earlier, others by 1.1.
		for (int j = 0; j < collisionPoints.Length; j++)
		{
			if (aiCar)
			{
				collisionPoints[j].localPosition = Vector3.Scale(collisionPoints[j].localPosition, new Vector3(1.5f, 1.5f, 1.5f));
			}
			else
			{
				collisionPoints[j].localPosition = Vector3.Scale(collisionPoints[j].localPosition, new Vector3(1.1f, 1.1f, 1.1f));
			}
		}
	}

	// Builds the body of selectedCar; the player's car and the menu's display car take the car
	// chosen in SelectCar. Sets the body, collider, wheels, driving values, collision points,
	// sounds and colour from the matching CARPROPERTIES.
	public virtual void CarSetup()
	{
		// Without properties nothing is built, and the car keeps whatever body and values it
		// already had.
		if (carsProperties == null || carsProperties.Length == 0)
		{
			return;
		}
		// The player's car and the selection display use the menu choice; a negative
		// SelectCar.selectedCar keeps the serialized selectedCar.
		bool chosenCar = (!aiCar && !trafficCar) || selectingCar;
		if (chosenCar && SelectCar.selectedCar >= 0)
		{
			selectedCar = (CARS)SelectCar.selectedCar;
		}
		// Falls back to the first entry when no properties match selectedCar.
		thisCarProperties = Array.Find(carsProperties, p => p.carName == selectedCar) ?? carsProperties[0];
		if (currentCar != null)
		{
			// Destroy takes effect at the end of the frame, so the old body is deactivated first
			// to hide it at once.
			currentCar.SetActive(false);
			Destroy(currentCar);
		}
		currentCar = Instantiate(thisCarProperties.carBody);
		currentCar.transform.SetParent(base.transform, false);
		// The prefab's collider is mapped into the new copy; failing that, the first BoxCollider
		// under the body, inactive ones included, is used.
		carCollider = InCurrentCar(thisCarProperties.carCollider) ?? currentCar.GetComponentInChildren<BoxCollider>(true);
		thisCarProperties.carBodyRenderer = carCollider != null ? carCollider.GetComponent<Renderer>() : currentCar.GetComponentInChildren<Renderer>(true);
		// Prefab wheels are mapped into the copy, and any not found there are dropped.
		frontWheels = Array.FindAll(Array.ConvertAll(thisCarProperties.frontWheels ?? new Transform[0], w => InCurrentCar(w)), w => w != null);
		topSpeed = thisCarProperties.topSpeed;
		minSpeed = thisCarProperties.minSpeed;
		accelTime = thisCarProperties.accelTime;
		decelTime = thisCarProperties.decelTime;
		topTurnSpeed = thisCarProperties.topTurnSpeed;
		grip = thisCarProperties.grip;
		correction = thisCarProperties.correction;
		// The five points are created once; later calls only reposition them. At least five are
		// required because points 0 to 4 are indexed directly.
		if (collisionPoints == null || collisionPoints.Length < 5)
		{
			collisionPoints = new Transform[5];
			for (int i = 0; i < 5; i++)
			{
				collisionPoints[i] = new GameObject("collisionPoint" + i).transform;
				collisionPoints[i].SetParent(base.transform, false);
			}
		}
		if (carCollider != null)
		{
			SetCollisionPoints(carCollider);
		}
		// This index must lie in 0 to 3, the length of the sound arrays.
		int sound = (int)thisCarProperties.carSoundType;
		SetSoundEvent(startSound, startSoundEvents[sound]);
		SetSoundEvent(stopSound, stopSoundEvents[sound]);
		SetSoundEvent(doorSound, doorSoundEvents[sound]);
		SetSoundEvent(engineSound, engineSoundEvents[sound]);
		SetSoundEvent(engineTrafficSound, engineNPCSoundEvents[sound]);
		if (thisCarProperties.carColors != null && thisCarProperties.carColors.Length > 0)
		{
			// Other cars always take the first colour.
			SetColor(chosenCar ? SelectCar.colorIndex : 0);
		}
	}

	// The copy in currentCar of a part of the carBody prefab, found by its path under the prefab.
	private T InCurrentCar<T>(T prefabPart) where T : Component
	{
		// Walks up from the prefab part, building a slash-separated path until it meets the prefab
		// root: a wheel at Root/Body/WheelFL yields "Body/WheelFL", which is then found under
		// currentCar. A part outside the prefab gives null.
		string path = null;
		for (Transform t = (prefabPart != null) ? prefabPart.transform : null; t != null; t = t.parent)
		{
			if (t == thisCarProperties.carBody.transform)
			{
				// A null path means the part is the root itself, so the copy's root is used.
				Transform part = (path == null) ? currentCar.transform : currentCar.transform.Find(path);
				return (part != null) ? part.GetComponent<T>() : null;
			}
			path = (path == null) ? t.name : (t.name + "/" + path);
		}
		return null;
	}

	private void SetSoundEvent(StudioEventEmitter emitter, string soundEvent)
	{
		if (emitter != null)
		{
			emitter.Event = soundEvent;
			// Lookup resolves the newly assigned event path on the emitter.
			emitter.Lookup();
		}
	}

	public virtual void OnDrawGizmosSelected()
	{
		for (int i = 0; i < 8; i++)
		{
			Gizmos.color = Color.yellow;
			if (markers != null && markers.Length > i)
			{
				Gizmos.DrawSphere(markers[i], 0.01f);
			}
			// Only the five collision points exist, so the red spheres stop after index 4.
			if (i < collisionPoints.Length)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawSphere(collisionPoints[i].position, 0.01f);
			}
		}
	}

	public virtual void Update()
	{
		// Started here, so the initial ramp runs for all three modes.
		if (autostart)
		{
			StartCoroutine(IncreaseSpeed());
			autostart = false;
		}
		if (currentRoadBlock)
		{
			currentRBIndex = currentRoadBlock.blockIndex;
		}
		if (aiCar)
		{
			GetTrack();
			ManageAI();
			Go();
			RotateGFX();
			Effects(areOff: false);
			// Near the road's end the AI car brakes for the cutscene: with primary_road_length 40,
			// block index 35 is the first to trigger.
			if (!stoppingCar && ((!onBranch && currentRBIndex > rg.primary_road_length - 6) || (onBranch && currentRBIndex > rg.secondary_road_length - 6)))
			{
				stoppingCar = true;
				disabledCarInput = true;
				StartCoroutine(StopForCutscene(3f));
			}
			if (rg.mm.endingDone)
			{
				// Returning here leaves the car lights in their last state.
				base.enabled = false;
				return;
			}
		}
		else if (trafficCar)
		{
			// A traffic car shown on the selection screen gets no dust and no traffic engine
			// sound.
			if (selectingCar)
			{
				ParticleSystem.EmissionModule emission = dust.emission;
				emission.rate = new ParticleSystem.MinMaxCurve(0f);
			}
			else
			{
				Effects(areOff: true);
			}
		}
		else
		{
			// A "disco" stop parks the car even while the player holds accelerate.
			if (currentRoadBlock && currentRoadBlock.isStop && currentRoadBlock.stopTopic == "disco" && !stoppingCar)
			{
				StartCoroutine(StopCar(currentRoadBlock));
			}
			// Other stop blocks park the car only once accelerate is released.
			if (currentRoadBlock && currentRoadBlock.isStop && !linkToValronexInput.PressedAccelerate())
			{
				if (!currentRoadBlock.isStraight)
				{
					Debug.LogError("Only straight roads can be stops!");
				}
				if (!stoppingCar)
				{
					StartCoroutine(StopCar(currentRoadBlock));
				}
			}
			else if (!stoppingCar)
			{
				GetTrack();
				if (!disabledCarInput)
				{
					ManageInput();
				}
				Go();
				RotateGFX();
				// Looks for a car to duel only in the tail-car challenge, and only before a duel
				// has begun.
				if (!rg.mm.inChallenge && MissionManager.challenge == (int)CHALLENGES.C5_TailCar)
				{
					ChallengeTraffic();
				}
			}
			Effects(areOff: false);
		}
		// Lights are toggled only on a change between night and day.
		if (PaletteManager.isNightTime)
		{
			if (!carLights.enabled)
			{
				carLights.enabled = true;
			}
		}
		else if (carLights.enabled)
		{
			carLights.enabled = false;
		}
	}

	public virtual void ManageInput()
	{
		// Held accelerate keeps a ramp running; the first press adds the siren and speed lines;
		// the release starts the slowdown.
		if (linkToValronexInput.PressedAccelerate())
		{
			if (!increasingSpeed)
			{
				StartCoroutine(IncreaseSpeed());
			}
			notGameAchievement = false;
		}
		if (linkToValronexInput.TriggeredAccelerate())
		{
			if (SelectCar.selectedCar == (int)CARS.Police)
			{
				sirenSound.Play();
			}
			kineticLines.Play();
		}
		if (linkToValronexInput.ReleasedAccelerate())
		{
			sirenSound.Stop();
			StartCoroutine(DecreaseSpeed());
		}
		float maxMouseSteer = 2.5f;
		float steer = linkToValronexInput.GetSteer();
		// Mouse movement takes precedence over the steer axis, and holding the scenic-mode button
		// in scenic mode disables both.
		if (Input.GetAxis("Mouse X") != 0f && (!GameClass.scenicMode || !linkToValronexInput.GetScenicModeButton()))
		{
			float mouseSteer = Mathf.Clamp(Input.GetAxis("Mouse X") * mouseSensitivity, -maxMouseSteer, maxMouseSteer);
			// Turns desiredDirection by currentTurnSpeed times the input, in degrees per second:
			// at turn speed 90 and full mouse steer 2.5, that is 225 degrees per second.
			desiredDirection = Quaternion.Euler(new Vector3(0f, Time.deltaTime * currentTurnSpeed * mouseSteer, 0f)) * desiredDirection;
			ApplyGrip();
			notGameAchievement = false;
		}
		else if (steer != 0f && (!GameClass.scenicMode || !linkToValronexInput.GetScenicModeButton()))
		{
			desiredDirection = Quaternion.Euler(new Vector3(0f, Time.deltaTime * currentTurnSpeed * steer, 0f)) * desiredDirection;
			ApplyGrip();
			notGameAchievement = false;
		}
		else
		{
			// With no steering, the car is drawn back to the track and the body to the driving
			// direction.
			SnapToTrack();
			AlignToDirection();
		}
	}

	public virtual void ManageAI()
	{
		// The AI car never steers by input; each frame it is pulled to the track's nearest
		// heading.
		if (!increasingSpeed && !disabledCarInput && autostart)
		{
			StartCoroutine(IncreaseSpeed());
		}
		if (this)
		{
			SnapToTrack();
			AlignToDirection();
		}
		else
		{
			AvoidTime = 0.3f;
		}
		AvoidTime -= Time.deltaTime;
	}

	public virtual void Effects(bool areOff)
	{
		ParticleSystem.EmissionModule emission = dust.emission;
		// Traffic cars get only the NPC engine sound, its speed parameter the fraction of top
		// speed.
		if (areOff)
		{
			emission.rate = new ParticleSystem.MinMaxCurve(0f);
			breaksSound.Stop();
			if (!engineTrafficSound.IsPlaying())
			{
				engineTrafficSound.Play();
			}
			engineTrafficSound.SetParameter("speed", currentSpeed / topSpeed);
			return;
		}
		float slipAngle = Vector3.Angle(desiredDirection, realDirection);
		// Dust grows with slip beyond dustAngle and with speed: dustAngle 20, slip 55 at half top
		// speed gives 1000 times 35/70 times 0.5, so 250 particles per second.
		float dustRate = 1000f * (slipAngle - dustAngle) / (90 - dustAngle) * currentSpeed / topSpeed;
		if (dustRate > 0f && !stoppingCar)
		{
			if (!PaletteManager.isNightTime)
			{
				emission.rate = new ParticleSystem.MinMaxCurve(dustRate);
			}
			if (!breaksSound.IsPlaying() && !aiCar)
			{
				breaksSound.Play();
			}
			// Brake load is the slip as a fraction of 90 degrees, so 45 degrees gives 0.5.
			float brakeLoad = Mathf.Abs(slipAngle / 90f);
			breaksSound.SetParameter("load", brakeLoad);
		}
		else
		{
			emission.rate = new ParticleSystem.MinMaxCurve(0f);
			breaksSound.Stop();
		}
		// The player's engine sound follows the speed fraction; AI cars play no engine sound here.
		if (!aiCar)
		{
			if (!engineSound.IsPlaying())
			{
				engineSound.Play();
			}
			engineSound.SetParameter("speed", currentSpeed / topSpeed);
		}
	}

	public virtual void RotateGFX()
	{
		// The body faces desiredDirection, not the travel direction, so a drift shows as the body
		// turned away from the path.
		Quaternion newRotation = Quaternion.LookRotation(desiredDirection);
		SteerWheels(base.transform.rotation, newRotation);
		base.transform.rotation = newRotation;
	}

	public virtual void SteerWheels(Quaternion rotationA, Quaternion rotationB)
	{
		Vector3 fromForward = rotationA * Vector3.forward;
		Vector3 toForward = rotationB * Vector3.forward;
		float fromYaw = Mathf.Atan2(fromForward.x, fromForward.z) * 57.29578f;
		float toYaw = Mathf.Atan2(toForward.x, toForward.z) * 57.29578f;
		// Wheels aim at ten times the yaw change this frame, turned at most 120 degrees per
		// second: a 1.5 degree change gives a 15 degree target.
		float wheelAngle = 10f * Mathf.DeltaAngle(fromYaw, toYaw);
		float maxDegreesDelta = 120f * Time.deltaTime;
		for (int i = 0; i < frontWheels.Length; i++)
		{
			frontWheels[i].localRotation = Quaternion.RotateTowards(frontWheels[i].localRotation, Quaternion.Euler(0f, wheelAngle, 0f), maxDegreesDelta);
		}
	}

	public virtual void Go()
	{
		base.transform.Translate(realDirection * Time.deltaTime * currentSpeed, Space.World);
		// Turn speed grows with speed up to minSpeed, then holds at topTurnSpeed: minSpeed 2 and
		// topTurnSpeed 90 at speed 1 gives 45.
		currentTurnSpeed = Mathf.Min(topTurnSpeed, currentSpeed / minSpeed * topTurnSpeed);
		Debug.DrawLine(base.transform.position, base.transform.position + realDirection, Color.red);
	}

	public virtual void AlignToDirection()
	{
		// RotateTowards takes radians, so the body heading recovers at correction times 30 radians
		// per second.
		desiredDirection = Vector3.RotateTowards(desiredDirection, realDirection, correction * 30f * Time.deltaTime, 0f);
	}

	public virtual void SnapToTrack()
	{
		Vector3 targetDirection = default(Vector3);
		// The AI, or a player who is not accelerating, is pulled toward the nearest middle point's
		// heading. A player holding accelerate is only aligned on straight blocks. On curves the
		// target direction stays zero and realDirection is left unchanged.
		if (aiCar || !linkToValronexInput.PressedAccelerate())
		{
			float nearestDistance = float.PositiveInfinity;
			for (int i = 0; i < currentTrackPoints.Length; i++)
			{
				Transform trackPoint = currentTrackPoints[i];
				if (Vector3.Distance(base.transform.TransformPoint(new Vector3(0f, 0f, 1f)), trackPoint.position) < nearestDistance)
				{
					nearestDistance = Vector3.Distance(base.transform.position, trackPoint.position);
					// Only the yaw of the chosen point is used, so track pitch or roll never tilts
					// realDirection.
					targetDirection = Quaternion.Euler(0f, trackPoint.eulerAngles.y, 0f) * new Vector3(0f, 0f, 1f);
				}
			}
		}
		else if (currentTrack && currentRoadBlock && currentRoadBlock.isStraight)
		{
			targetDirection = Quaternion.Euler(0f, currentTrack.transform.eulerAngles.y, 0f) * new Vector3(0f, 0f, 1f);
		}
		float pullRate = 0f;
		// The pull in radians per second scales with speed: at speed 4 on a straight block it is
		// 2.
		pullRate = currentSpeed / turnSpeedFactor;
		if (currentTrack && currentRoadBlock && currentRoadBlock.isStraight)
		{
			pullRate = currentSpeed / 2f;
		}
		realDirection = Vector3.RotateTowards(realDirection, targetDirection, pullRate * Time.deltaTime, 0f);
		Debug.DrawLine(base.transform.position, base.transform.position + targetDirection, Color.blue);
	}

	public virtual void ApplyGrip()
	{
		// Grip weakens as speed rises: grip 0.5 turns at 36 radians per second from standstill and
		// 6 at top speed.
		realDirection = Vector3.RotateTowards(realDirection, desiredDirection, grip * (1.2f - currentSpeed / topSpeed) * Time.deltaTime * 60f, 0f);
		if (grip > 1f)
		{
			Debug.LogError("Grip must be < 1!");
		}
	}

	public virtual IEnumerator IncreaseSpeed()
	{
		// The target is read once, so a topSpeed change during the ramp is ignored.
		float localTopSpeed = topSpeed;
		if (localTopSpeed > currentSpeed)
		{
			increasingSpeed = true;
			float deltaTopSpeed = localTopSpeed - currentSpeed;
			// Ramp time is proportional to the gap left: top speed 10, accelTime 4 and current
			// speed 5 give 2 seconds.
			float lerpTime = accelTime * deltaTopSpeed / localTopSpeed;
			float startSpeed = currentSpeed;
			for (float t = 0f; t < lerpTime; t += Time.deltaTime)
			{
				// A player releasing accelerate or crashing ends the ramp, but only above
				// minSpeed; during a crash the ramp therefore runs only once speed has decayed to
				// minSpeed. AI ramps are never cut short.
				if (!linkToValronexInput.PressedAccelerate() || collisionNow)
				{
					if (currentSpeed > minSpeed && !aiCar)
					{
						increasingSpeed = false;
						yield break;
					}
				}
				currentSpeed = Mathf.Lerp(startSpeed, localTopSpeed, t / lerpTime);
				yield return null;
			}
			currentSpeed = localTopSpeed;
			increasingSpeed = false;
		}
	}

	public virtual IEnumerator DecreaseSpeed()
	{
		if (currentSpeed > minSpeed)
		{
			float deltaTopSpeed = currentSpeed - minSpeed;
			// Slowdown time is proportional to the drop: top 10, min 2, decelTime 3 and current
			// speed 6 give 1.5 seconds.
			float lerpTime = decelTime * deltaTopSpeed / (topSpeed - minSpeed);
			float startSpeed = currentSpeed;
			float t = 0f;
			while (true)
			{
				if (t >= lerpTime)
				{
					currentSpeed = minSpeed;
					yield break;
				}
				// Pressing accelerate again leaves the speed where it is for the new ramp to take
				// over.
				if (linkToValronexInput.PressedAccelerate())
				{
					break;
				}
				currentSpeed = Mathf.Lerp(startSpeed, minSpeed, t / lerpTime);
				yield return null;
				t += Time.deltaTime;
			}
			yield break;
		}
	}

	public virtual IEnumerator StopForCutscene(float timeToStop)
	{
		// Turning the car into AI stops player input and keeps it on the AI branch while braking
		// to zero.
		aiCar = true;
		float lerpTime = timeToStop;
		float startSpeed = currentSpeed;
		float t = 0f;
		while (t < lerpTime)
		{
			currentSpeed = Mathf.Lerp(startSpeed, 0f, t / lerpTime);
			yield return null;
			t += Time.deltaTime;
		}
		currentSpeed = 0f;
	}

	public virtual void GetTrack()
	{
		RaycastHit hitInfo = default(RaycastHit);
		bool otherCarHit = false;
		// The front centre point's ray, one unit down on the road layer, picks the current block.
		Ray ray = new Ray(collisionPoints[0].position, -base.transform.up);
		Debug.DrawRay(ray.origin, ray.direction, Color.red);
		if (Physics.Raycast(ray, out hitInfo, 1f, roadLayerMask.value) && hitInfo.collider != null)
		{
			// Road colliders sit two levels under the object carrying RoadBlock.
			currentTrack = hitInfo.collider.transform.parent.gameObject.transform.parent.gameObject;
			currentRoadBlock = currentTrack.GetComponent<RoadBlock>();
			onBranch = currentRoadBlock.isBranch;
			currentTrackPoints = currentRoadBlock.middlePoints;
		}
		// At most one collision per frame is handled, since both outcomes below end the loop.
		for (hitTries = 0; hitTries < 5; hitTries++)
		{
			ray = new Ray(collisionPoints[hitTries].position, -base.transform.up);
			Debug.DrawRay(ray.origin, ray.direction, Color.green);
			if (Physics.Raycast(ray, out hitInfo, 1f, collisionsLayerMask.value))
			{
				// Hits on the collision layer count as another car only on layer 11 and under a
				// different car's root; anything else means this point is still on the surface.
				if (!(hitInfo.collider != null) || hitInfo.collider.gameObject.layer != 11 || !(hitInfo.collider.transform.parent.parent != base.transform))
				{
					continue;
				}
				// The player honks, except in the big-race challenge; the horn is replayed only
				// once the last one has ended.
				if (!hornSound.IsPlaying() && !aiCar && MissionManager.challenge != (int)CHALLENGES.C8_BigRace)
				{
					hornSound.Stop();
					if (SelectCar.selectedCar == (int)CARS.LANCIA_BETA_MONTECARLO)
					{
						hornSound.Event = hornSoundEvents[UnityEngine.Random.Range(0, hornSoundEvents.Length)];
					}
					else
					{
						hornSound.Event = hornSoundEvents[UnityEngine.Random.Range(0, hornSoundEvents.Length - 1)];
					}
					hornSound.Lookup();
					hornSound.Play();
				}
				car hitCar = hitInfo.collider.transform.parent.parent.gameObject.GetComponent<car>();
				// withPlayer is true only when the hit car is the player's.
				if (hitCar.aiCar || hitCar.trafficCar)
				{
					otherCarHit = false;
				}
				else
				{
					otherCarHit = true;
				}
				bool hitIsTrafficCar = hitCar.trafficCar;
				CheckTerroristCollision(hitCar);
				StartCoroutine(SolveCollision(collisionPoints[hitTries], isCar: true, hitTries, hitIsTrafficCar, otherCarHit, hitCar.transform));
				break;
			}
			else if (currentTrack)
			{
				StartCoroutine(SolveCollision(collisionPoints[hitTries], isCar: false, hitTries, trafficCar: false, withPlayer: false, null));
				break;
			}
		}
	}

	public virtual IEnumerator SolveCollision(Transform collisionPoint, bool isCar, int collisionPointIndex, bool trafficCar, bool withPlayer, Transform otherCar)
	{
		// Sound and vibration are for the player's car only.
		if (isCar)
		{
			if (!crashCarSound.IsPlaying() && !aiCar)
			{
				crashCarSound.Play();
				if (!aiCar)
				{
					linkToControllerManager.DoVibrate(carCrashAnimCurve, 0.3f, 0.1f);
				}
			}
		}
		else
		{
			if (!crashSound.IsPlaying() && !aiCar)
			{
				crashSound.Play();
			}
			if (!aiCar)
			{
				linkToControllerManager.DoVibrate(crashAnimCurve, 0.3f, 0.1f);
			}
		}
		// Counted for every car, AI ones included.
		rg.mm.collisionsCounter++;
		currentTrack = null;
		collisionNow = true;
		int index;
		// GetTrack sets currentTrack again once the front point is over a road, which ends the
		// recovery.
		while (currentTrack == null)
		{
			float nearestDistance = float.PositiveInfinity;
			Vector3 aimPoint = Vector3.zero;
			Vector3 pointRight = Vector3.zero;
			bool rightOfTrackPoint = false;
			bool rightOfOtherCar = false;
			for (index = 0; index < currentTrackPoints.Length; index++)
			{
				if (Vector3.Distance(base.transform.TransformPoint(new Vector3(0f, 0f, 1f)), currentTrackPoints[index].position) < nearestDistance)
				{
					nearestDistance = Vector3.Distance(base.transform.position, currentTrackPoints[index].position);
					aimPoint = currentTrackPoints[index].position;
					pointRight = currentTrackPoints[index].right;
					rightOfTrackPoint = currentTrackPoints[index].InverseTransformPoint(base.transform.position).x > 0f;
					if (isCar && !trafficCar)
					{
						rightOfOtherCar = otherCar.InverseTransformPoint(base.transform.position).x > 0f;
					}
				}
			}
			// After a hit with a non-traffic car, the aim is shifted sideways toward the side the
			// car lies on relative to the other car: 0.25 when that side matches its side of the
			// track point, 0.15 when it does not.
			if (isCar && !trafficCar)
			{
				if (rightOfOtherCar && rightOfTrackPoint)
				{
					aimPoint += pointRight * 0.25f;
				}
				if (!rightOfOtherCar && rightOfTrackPoint)
				{
					aimPoint -= pointRight * 0.15f;
				}
				if (rightOfOtherCar && !rightOfTrackPoint)
				{
					aimPoint += pointRight * 0.15f;
				}
				if (!rightOfOtherCar && !rightOfTrackPoint)
				{
					aimPoint -= pointRight * 0.25f;
				}
			}
			Vector3 normalized = Vector3.Normalize(aimPoint - base.transform.position);
			// 50 radians per second turns realDirection onto the aim almost within one frame.
			realDirection = Vector3.RotateTowards(realDirection, normalized, 50f * Time.deltaTime, 0f);
			// Speed loss per second: an AI car hit by the player on a front corner 5, other AI
			// hits 1.2, the player against a car 0.05, the player against a wall 0.5; it never
			// drops below zero.
			if (aiCar)
			{
				if (withPlayer && (collisionPointIndex == 1 || collisionPointIndex == 2))
				{
					currentSpeed -= 5f * Time.deltaTime;
				}
				else
				{
					currentSpeed -= 1.2f * Time.deltaTime;
				}
			}
			else if (isCar)
			{
				currentSpeed -= 0.05f * Time.deltaTime;
			}
			else
			{
				currentSpeed -= 0.5f * Time.deltaTime;
			}
			if (currentSpeed < 0f)
			{
				currentSpeed = 0f;
			}
			// A ramp is started when none is running, so at most one is active during the crash.
			if (!increasingSpeed)
			{
				StartCoroutine(IncreaseSpeed());
			}
			yield return null;
		}
		collisionNow = false;
	}

	public virtual void CheckTerroristCollision(car hit)
	{
		// Hitting the terrorist car outside a challenge starts the duel at once.
		if (!rg.mm.inChallenge && hit == rg.mm.tailCarChallenge.terrorist.carSystem)
		{
			Debug.Log("Start Duel");
			rivalCar = rg.mm.tailCarChallenge.terrorist.carSystem;
			rivalCar.aiCar = true;
			rivalCar.SwitchToAI();
			rg.mm.inChallenge = true;
			// The rival's ramp runs as a coroutine of this car.
			StartCoroutine(rivalCar.IncreaseSpeed());
		}
	}

	public virtual void ChallengeTraffic()
	{
		RaycastHit hitInfo = default(RaycastHit);
		// A 2 unit ray forward at height 0.1 from the front point looks for cars.
		Vector3 position = new Vector3(collisionPoints[0].position.x, 0.1f, collisionPoints[0].position.z);
		Ray ray = new Ray(position, base.transform.forward);
		Debug.DrawRay(ray.origin, ray.direction, Color.black);
		if (Physics.Raycast(ray, out hitInfo, 2f, carsLayerMask.value) && hitInfo.collider != null)
		{
			// Time accumulates only while the terrorist is ahead; a traffic car with positive
			// direction in between resets it.
			if (hitInfo.collider == rg.mm.tailCarChallenge.terrorist.carSystem.carCollider)
			{
				rivalCar = rg.mm.tailCarChallenge.terrorist.carSystem;
				rivalCounter += Time.deltaTime;
			}
			else if (hitInfo.collider.transform.parent.parent.gameObject.GetComponent<car>().trafficScript.direction > 0)
			{
				rivalCar = hitInfo.collider.transform.parent.parent.gameObject.GetComponent<car>();
				rivalCounter = 0f;
			}
			// Once more than one second has built up, the rival becomes AI and inChallenge stops
			// further checks.
			if (rivalCounter > timeToChallenge)
			{
				Debug.Log("Start Duel");
				rivalCar.aiCar = true;
				rivalCar.SwitchToAI();
				rg.mm.inChallenge = true;
				StartCoroutine(rivalCar.IncreaseSpeed());
			}
		}
	}

	public virtual bool AvoidTraffic()
	{
		RaycastHit hitInfo = default(RaycastHit);
		bool result = false;
		Vector3 position = new Vector3(collisionPoints[0].position.x, 0.1f, collisionPoints[0].position.z);
		// The ray direction is normalized, so the reach is set by the 3 unit distance alone.
		Ray ray = new Ray(position, base.transform.forward * 0.5f);
		Debug.DrawRay(ray.origin, ray.direction, Color.black);
		if (Physics.Raycast(ray, out hitInfo, 3f, carsLayerMask.value) && hitInfo.collider != null)
		{
			result = true;
			car carAhead = hitInfo.collider.transform.parent.parent.gameObject.GetComponent<car>();
			int swerveSide = 0;
			if (carAhead.trafficCar)
			{
				// Swerves against a traffic car's direction, or otherwise toward the side of the
				// block the car is on.
				swerveSide = -1 * carAhead.trafficScript.direction;
			}
			else if (currentRoadBlock)
			{
				// The sign of the car's position across the block picks the swerve side.
				swerveSide = (int)Mathf.Sign(currentRoadBlock.transform.InverseTransformPoint(base.transform.position).x);
			}
			desiredDirection = Quaternion.Euler(new Vector3(0f, Time.deltaTime * currentTurnSpeed * swerveSide, 0f)) * desiredDirection;
			ApplyGrip();
		}
		// True whenever a car was found ahead, whether or not a side was chosen.
		return result;
	}

	public virtual IEnumerator StopCar(RoadBlock stopBlock)
	{
		stopSound.Play();
		stoppingCar = true;
		// Speed drops to zero at once; the parking motion below is animated by position, not
		// speed.
		currentSpeed = 0f;
		bool stopComplete = false;
		float parkAnimTime = 0.7f;
		float t = 0f;
		Vector3 tempPos = base.transform.position;
		Quaternion tempRot = base.transform.rotation;
		while (!stopComplete)
		{
			t += Time.deltaTime;
			// Over 0.7 seconds the car slides to a point offset in the block's space and turns 30
			// degrees.
			base.transform.rotation = Quaternion.Slerp(tempRot, stopBlock.transform.rotation * Quaternion.Euler(0f, 30f, 0f), t / parkAnimTime);
			base.transform.position = Vector3.Lerp(tempPos, stopBlock.transform.TransformPoint(new Vector3(0.6f, 0f, 0.8f)), t / parkAnimTime);
			if (t > parkAnimTime)
			{
				stopComplete = true;
			}
			yield return null;
		}
		doorSound.Play();
		stoppedAtBlock = stopBlock;
		// Waits until stoppedAtBlock is cleared or its object destroyed.
		while (stoppedAtBlock)
		{
			yield return null;
		}
		t = 0f;
		tempPos = base.transform.position;
		tempRot = base.transform.rotation;
		doorSound.Play();
		while (stopComplete)
		{
			t += Time.deltaTime;
			// Over another 0.7 seconds the car returns to the block's heading at a point further
			// along it.
			base.transform.rotation = Quaternion.Slerp(tempRot, stopBlock.transform.rotation * Quaternion.Euler(0f, 0f, 0f), t / parkAnimTime);
			base.transform.position = Vector3.Lerp(tempPos, stopBlock.transform.TransformPoint(new Vector3(0.25f, 0f, 1.8f)), t / parkAnimTime);
			if (t > parkAnimTime)
			{
				stopComplete = false;
			}
			yield return null;
		}
		// Driving resumes along the new heading at minSpeed.
		realDirection = base.transform.forward;
		desiredDirection = base.transform.forward;
		currentSpeed = minSpeed;
		stoppingCar = false;
	}
}
