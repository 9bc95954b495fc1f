/*
 * Merges the keyboard and the pad into at most one move, one submit and one cancel per frame, and
 * sends them as UI events to the current selection. The keyboard is read first. The pad's move
 * then replaces the keyboard's direction and its buttons are OR-ed in, so when both are used in
 * one frame the pad's direction wins and m_controlStatus ends as XboxOne. PadMove keeps stickHeld
 * across frames, so a held stick gives a single step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LanleLia.Controller;

/// <summary>
/// The event system's input module. Each frame it reads the keyboard (arrows, Return, Escape) and
/// the pad through the ControllerManager on "LanleLiaManager" (arrows or left stick, Cross,
/// Circle), remembers which of the two was used last, and sends Move, Submit and Cancel to the
/// selected object (whose selectable moves the selection or its value).
/// </summary>
public class MultiplatformInputModule : BaseInputModule
{
	public enum ControlStatus { Keyboard, XboxOne };

	public ControlStatus m_controlStatus = ControlStatus.Keyboard;

	ControllerManager controllerManager;
	bool stickHeld; // the stick moves once per push

	public override void Process()
	{
		// The manager is looked up by name every frame until it is found; until then only the
		// keyboard is read.
		if (controllerManager == null)
		{
			GameObject manager = GameObject.Find("LanleLiaManager");
			if (manager != null)
			{
				controllerManager = manager.GetComponent<ControllerManager>();
			}
		}

		// direction is read only when move stays true, and every branch that keeps it true assigns
		// it; only the first pressed key in Up, Down, Left, Right order counts.
		bool move = true;
		MoveDirection direction = MoveDirection.Left;
		if (Input.GetKeyDown(KeyCode.UpArrow)) direction = MoveDirection.Up;
		else if (Input.GetKeyDown(KeyCode.DownArrow)) direction = MoveDirection.Down;
		else if (Input.GetKeyDown(KeyCode.LeftArrow)) direction = MoveDirection.Left;
		else if (Input.GetKeyDown(KeyCode.RightArrow)) direction = MoveDirection.Right;
		else move = false;
		bool submit = Input.GetKeyDown(KeyCode.Return);
		bool cancel = Input.GetKeyDown(KeyCode.Escape);
		if (move || submit || cancel)
		{
			m_controlStatus = ControlStatus.Keyboard;
		}

		if (controllerManager != null)
		{
			MoveDirection padDirection;
			bool padMove = PadMove(out padDirection);
			bool padSubmit = controllerManager.TriggeredCrossButton();
			bool padCancel = controllerManager.TriggeredCircleButton();
			if (padMove || padSubmit || padCancel)
			{
				m_controlStatus = ControlStatus.XboxOne;
			}
			if (padMove)
			{
				move = true;
				direction = padDirection;
			}
			submit |= padSubmit;
			cancel |= padCancel;
		}

		EventSystem eventSystem = EventSystem.current;
		// m_controlStatus has already been updated, so input with nothing selected still switches
		// the device but is otherwise dropped.
		if (eventSystem == null || eventSystem.currentSelectedGameObject == null)
		{
			return;
		}
		GameObject selected = eventSystem.currentSelectedGameObject;
		if (move)
		{
			AxisEventData axisData = new AxisEventData(eventSystem);
			axisData.moveDir = direction;
			ExecuteEvents.Execute(selected, axisData, ExecuteEvents.moveHandler);
		}
		// The move handler may have changed or cleared the selection, so submit and cancel go to
		// whatever is selected now and check it for null again.
		if (submit && eventSystem.currentSelectedGameObject != null)
		{
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
		}
		if (cancel && eventSystem.currentSelectedGameObject != null)
		{
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.cancelHandler);
		}
	}

	bool PadMove(out MoveDirection direction)
	{
		direction = MoveDirection.Left;
		// D-pad presses take priority over the stick and leave stickHeld unchanged.
		if (controllerManager.TriggeredUpArrow()) direction = MoveDirection.Up;
		else if (controllerManager.TriggeredDownArrow()) direction = MoveDirection.Down;
		else if (controllerManager.TriggeredLeftArrow()) direction = MoveDirection.Left;
		else if (controllerManager.TriggeredRightArrow()) direction = MoveDirection.Right;
		else
		{
			Vector2 stick = controllerManager.LeftStick();
			// Half deflection is the threshold: (0.6, -0.4) has magnitude 0.72, sends Right once,
			// then nothing until the stick drops under 0.5 and re-arms.
			if (stick.magnitude < 0.5f)
			{
				stickHeld = false;
				return false;
			}
			if (stickHeld)
			{
				return false;
			}
			stickHeld = true;
			// The larger axis wins; equal axes count as vertical.
			if (Mathf.Abs(stick.x) > Mathf.Abs(stick.y))
				direction = stick.x > 0 ? MoveDirection.Right : MoveDirection.Left;
			else
				direction = stick.y > 0 ? MoveDirection.Up : MoveDirection.Down;
		}
		return true;
	}
}
