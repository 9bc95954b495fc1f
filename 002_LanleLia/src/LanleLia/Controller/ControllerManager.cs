/*
 * Wraps one Rewired player behind named queries for face buttons, sticks, shoulders, triggers,
 * arrows and pause, each as held, pressed-this-frame or released-this-frame. Awake creates the
 * Rewired prefab and fetches the player, so every query depends on Awake having run. Vibration
 * uses Unity Invoke scheduling: DoVibrate starts a repeating routine that samples a curve over
 * time and drives every joystick that supports rumble, and StopVibration ends it shortly after.
 */
using UnityEngine;

using Rewired;


using LanleLia.Save;

namespace LanleLia.Controller
{
	public class ControllerManager : MonoBehaviour
	{
		public enum FingerStatus
		{
			Pressed,
			Triggered,
			Released,
			NotPressed
		}
		
		public enum ArrowStatus
		{
			Pressed,
			Triggered,
			Released,
			NotPressed
		}
		
		/// <summary>
		/// When true, the Cross methods read the "Circle" action and the Circle methods read
		/// "Cross". Start sets it back to false, so a value assigned before Start does not last
		/// past it.
		/// </summary>
		public bool useJapanStyleControl;
		
		public bool useInvertedR1AndR2;
		[Header("WiiU Parameters")]
		public bool useClassicController;
		public bool useProController;
		[Header("Standalone Parameters")]
		public GameObject prefabReWired;
		public int playerId;
		/// <summary>
		/// Assigned in Awake from playerId; every query below dereferences it, so none may be
		/// called before Awake.
		/// </summary>
		public Rewired.Player player;
		public AnimationCurve vibrate_animCurvePreset;
		
		/// <summary>
		/// Shared by DoVibrate and DoVibrateRoutine: the curve in use, elapsed time, tick step,
		/// total duration, and whether an effect is running.
		/// </summary>
		private AnimationCurve vibrate_animCurve;
		private float vibrate_t;
		private float vibrate_dt;
		private float vibrate_time;
		private bool vibration_on;
		
		void Awake ()
		{
			// The Rewired prefab is instantiated first because ReInput.players is read on the next
			// line.
			GameObject.Instantiate(prefabReWired);
			player = ReInput.players.GetPlayer(playerId);
		}
		protected void Start()
		{
			useJapanStyleControl = false;
		}
		
		protected void Update()
		{
		}
		
		public bool PadIsConnected()
		{
			return player.isPlaying;
		}
		
		public bool AnyButtonTriggered()
		{
			// Only the most recently used controller is checked, and keyboard or mouse activity
			// never counts; a gamepad counts when any button went down this frame or the left
			// stick is off centre by any amount.
			Rewired.Controller controller = player.controllers.GetLastActiveController ();
			if (controller != null && controller.type != ControllerType.Keyboard
				&& controller.type != ControllerType.Mouse)
			{
				if (controller.GetAnyButtonDown () ||
					player.GetAxis2D("LeftStickHorizontal", "LeftStickVertical"
				).magnitude > 0)
					return true;
			}
			
			return false;
		}
		
		public void DoVibrate (AnimationCurve curve, float time, float dt)
		{
			// CancelInvoke drops every pending Invoke on this component, including a queued
			// StopVibrationRoutine, so a new effect replaces the running one. Nothing starts
			// unless the saved "Vibration" value is 0; a null curve falls back to
			// vibrate_animCurvePreset.
			CancelInvoke ();
			
			if (SaveMap.GetInt ("Vibration") == 0)
			{
				vibration_on = true;
				
				if (curve != null)
				{
					vibrate_animCurve = curve;
				}
				else
				{
					vibrate_animCurve = vibrate_animCurvePreset;
				}
				
				vibrate_t = 0;
				vibrate_dt = dt;
				vibrate_time = time;
				// Example: time 0.5 and dt 0.05 run the routine now and then every 0.05 s; the
				// first tick samples the curve at 0.1, and the stop is scheduled once vibrate_t
				// passes 0.5. The routine is named by string, so renaming it still compiles but
				// breaks this call.
				InvokeRepeating ("DoVibrateRoutine", 0, dt);
			}
		}
		
		void DoVibrateRoutine()
		{
			// The setting is rechecked on every tick, so ticks stop changing the motors if it
			// stops being 0 mid-effect.
			if (SaveMap.GetInt ("Vibration") == 0)
			{
				if (vibration_on)
				{
					vibrate_t += vibrate_dt;
					
					// Passing the duration only schedules the stop 0.1 s later; this tick still
					// drives the motors, with the curve sampled past 1.
					if (vibrate_t > vibrate_time)
					{
						StopVibration ();
					}
					
					foreach (Joystick joystick in player.controllers.Joysticks)
					{
						if (joystick.supportsVibration)
						{
							joystick.SetVibration (vibrate_animCurve.Evaluate (vibrate_t / vibrate_time),
							vibrate_animCurve.Evaluate (vibrate_t / vibrate_time));
						}
					}
				}
			}
		}
		
		public void StopVibration ()
		{
			// The real stop is delayed by 0.1 s, and a DoVibrate call inside that window cancels
			// it.
			Invoke ("StopVibrationRoutine", 0.1f);
		}
		
		public void StopVibrationRoutine()
		{
			// CancelInvoke ends the repeating routine, and clearing vibration_on turns any
			// remaining tick into a no-op before every joystick is stopped.
			CancelInvoke();
			vibration_on = false;
			foreach (Joystick joystick in player.controllers.Joysticks)
			{
				joystick.StopVibration();
			}
		}
		
		public void PadLight(int r, int g, int b)
		{
		}
		
		public void PadLightReset()
		{
		}
		
		public bool PressedCrossButton()
		{
			// The Cross and Circle methods swap action names as a pair under useJapanStyleControl,
			// so a change to one set must be mirrored in the other.
			bool retValue = false;
			
			if (useJapanStyleControl)
			{
				retValue = player.GetButton("Circle");
			}
			else
			{
				retValue = player.GetButton("Cross");
			}
			
			return retValue;
		}
		
		public bool TriggeredCrossButton()
		{
			// GetButtonDown is true only on the frame the press begins, while GetButton stays true
			// for as long as the button is held.
			bool retValue = false;
			
			if (useJapanStyleControl)
			{
				retValue = player.GetButtonDown("Circle");
			}
			else
			{
				retValue = player.GetButtonDown("Cross");
			}
			
			return retValue;
		}
		
		public bool ReleasedCrossButton()
		{
			bool retValue = false;
			
			if (useJapanStyleControl)
			{
				retValue = player.GetButtonUp("Circle");
			}
			else
			{
				retValue = player.GetButtonUp("Cross");
			}
			
			return retValue;
		}
		
		public bool PressedCircleButton()
		{
			bool retValue = false;
			
			if (useJapanStyleControl)
			{
				retValue = player.GetButton("Cross");
			}
			else
			{
				retValue = player.GetButton("Circle");
			}
			
			return retValue;
		}
		
		public bool TriggeredCircleButton()
		{
			bool retValue = false;
			
			if (useJapanStyleControl)
			{
				retValue = player.GetButtonDown("Cross");
			}
			else
			{
				retValue = player.GetButtonDown("Circle");
			}
			
			return retValue;
		}
		
		public bool ReleasedCircleButton()
		{
			bool retValue = false;
			
			if (useJapanStyleControl)
			{
				retValue = player.GetButtonUp("Cross");
			}
			else
			{
				retValue = player.GetButtonUp("Circle");
			}
			
			return retValue;
		}
		
		public bool PressedTriangleButton()
		{
			return player.GetButton("Triangle");
		}
		
		public bool TriggeredTriangleButton()
		{
			return player.GetButtonDown("Triangle");
		}
		
		public bool ReleasedTriangleButton()
		{
			return player.GetButtonUp("Triangle");
		}
		
		public bool PressedSquareButton()
		{
			return player.GetButton("Square");
		}
		
		public bool TriggeredSquareButton()
		{
			return player.GetButtonDown("Square");
		}
		
		public bool ReleasedSquareButton()
		{
			return player.GetButtonUp("Square");
		}
		
		public Vector2 LeftStick()
		{
			// Each axis is read on its own; this method applies no dead zone or normalisation.
			Vector2 retValue = Vector2.zero;
			retValue.x = player.GetAxis("LeftStickHorizontal");
			retValue.y = player.GetAxis("LeftStickVertical");
			return retValue;
		}
		
		public Vector2 RightStick()
		{
			Vector2 retValue = Vector2.zero;
			retValue.x = player.GetAxis("RightStickHorizontal");
			retValue.y = player.GetAxis("RightStickVertical");
			return retValue;
		}
		
		public bool PressedLeftStick()
		{
			return player.GetButton("LeftStick");
		}
		
		public bool TriggeredLeftStick()
		{
			return player.GetButtonDown("LeftStick");
		}
		
		public bool ReleasedLeftStick()
		{
			return player.GetButtonUp("LeftStick");
		}
		
		public bool PressedRightStick()
		{
			return player.GetButton("RightStick");
		}
		
		public bool TriggeredRightStick()
		{
			return player.GetButtonDown("RightStick");
		}
		
		public bool ReleasedRightStick()
		{
			return player.GetButtonUp("RightStick");
		}
		
		public bool PressedLeftShoulder()
		{
			return player.GetButton("LeftShoulder");
		}
		
		public bool TriggeredLeftShoulder()
		{
			return player.GetButtonDown("LeftShoulder");
		}
		
		public bool ReleasedLeftShoulder()
		{
			return player.GetButtonUp("LeftShoulder");
		}
		
		public bool PressedRightShoulder()
		{
			return player.GetButton("RightShoulder");
		}
		
		public bool TriggeredRightShoulder()
		{
			return player.GetButtonDown("RightShoulder");
		}
		
		public bool ReleasedRightShoulder()
		{
			return player.GetButtonUp("RightShoulder");
		}
		
		public float LeftTrigger()
		{
			return player.GetAxis("LeftTrigger");
		}
		
		public float RightTrigger()
		{
			return player.GetAxis("RightTrigger");
		}
		
		public bool PressedUpArrow()
		{
			return player.GetButton("UpArrow");
		}
		
		public bool TriggeredUpArrow()
		{
			return player.GetButtonDown("UpArrow");
		}
		
		public bool ReleasedUpArrow()
		{
			return player.GetButtonUp("UpArrow");
		}
		
		public bool PressedDownArrow()
		{
			return player.GetButton("DownArrow");
		}
		
		public bool TriggeredDownArrow()
		{
			return player.GetButtonDown("DownArrow");
		}
		
		public bool ReleasedDownArrow()
		{
			return player.GetButtonUp("DownArrow");
		}
		
		public bool PressedLeftArrow()
		{
			return player.GetButton("LeftArrow");
		}
		
		public bool TriggeredLeftArrow()
		{
			return player.GetButtonDown("LeftArrow");
		}
		
		public bool ReleasedLeftArrow()
		{
			return player.GetButtonUp("LeftArrow");
		}
		
		public bool PressedRightArrow()
		{
			return player.GetButton("RightArrow");
		}
		
		public bool TriggeredRightArrow()
		{
			return player.GetButtonDown("RightArrow");
		}
		
		public bool ReleasedRightArrow()
		{
			return player.GetButtonUp("RightArrow");
		}
		
		public bool PressedPauseButton()
		{
			return player.GetButton("Pause");
		}
		
		public bool TriggeredPauseButton()
		{
			return player.GetButtonDown("Pause");
		}
		
		public bool ReleasedPauseButton()
		{
			return player.GetButtonUp("Pause");
		}
		
		public bool AEngageXboxOne()
		{
			return false;
		}
		
		public bool BEngageXboxOne()
		{
			return false;
		}
		
	}

}
