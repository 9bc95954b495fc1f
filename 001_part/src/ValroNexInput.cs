/*
 * Maps controller manager readings and Unity's legacy Input axes and buttons to game actions:
 * accelerate, steer, menu selection, and a scenic-mode button with two axes. Start looks up the
 * controller manager on the same GameObject, and every query reads through it, so Start must run
 * before any of them. Update turns the analog trigger levels into one-frame pressed and released
 * flags by comparing each reading with the one stored last frame. The accelerate edge queries use
 * those flags, so they reflect this frame only after this frame's Update.
 */
using UnityEngine;

[System.Serializable]
public class ValroNexInput : MonoBehaviour {


    LanleLia.Controller.ControllerManager linkToControllerManager;

    // alt-controls for trigger buttons on rewired controller...
    float rightTrigger;
    /// <summary>
    /// True only in the frame when the right trigger goes from exactly 0 to above 0.
    /// </summary>
    bool rightTriggerTriggered = false;
    bool rightTriggerReleased = false;

    float leftTrigger;
    bool leftTriggerTriggered = false;
    bool leftTriggerReleased = false;



    // Use this for initialization
	public virtual void Start () {

        linkToControllerManager = (LanleLia.Controller.ControllerManager)GetComponent(typeof(LanleLia.Controller.ControllerManager));


	}
	
	// Update is called once per frame
	public virtual void Update () {

        // reset this one
        rightTriggerTriggered = false;
        // Clearing all four flags first means each edge shows for a single frame.
        rightTriggerReleased = false;
        leftTriggerTriggered = false;
        leftTriggerReleased = false;

        // figure out if rt or lt have been triggered or released...
        if (rightTrigger == 0 && linkToControllerManager.RightTrigger() > 0)
        {
            rightTriggerTriggered = true;
        }

        // rightTrigger still holds last frame's value here, so 0.4 last frame and 0 now marks a
        // release.
        if (rightTrigger > 0 && linkToControllerManager.RightTrigger() == 0)
        {
            rightTriggerReleased = true;
        }


        if (leftTrigger == 0 && linkToControllerManager.LeftTrigger() > 0)
        {
            leftTriggerTriggered = true;
        }

        if (leftTrigger > 0 && linkToControllerManager.LeftTrigger() == 0)
        {
            leftTriggerReleased = true;
        }


        // reset...
        rightTrigger = linkToControllerManager.RightTrigger();
        // Stored after the comparisons so they serve as next frame's previous readings.
        leftTrigger = linkToControllerManager.LeftTrigger();

            


	}

    /// <summary>
    /// True while either shoulder, circle or cross is held, either trigger reads above 0, or the
    /// Accelerate button is down.
    /// </summary>
    public virtual bool PressedAccelerate()
    {
        return linkToControllerManager.PressedRightShoulder() 
            || linkToControllerManager.PressedLeftShoulder() 
            || linkToControllerManager.RightTrigger() > 0  
            || linkToControllerManager.LeftTrigger() > 0 
            || linkToControllerManager.PressedCircleButton() 
            || linkToControllerManager.PressedCrossButton()
            || Input.GetButton("Accelerate");
    }

    /// <summary>
    /// Unlike PressedAccelerate, the trigger terms use the edge flags set in Update instead of the
    /// live trigger values.
    /// </summary>
    public virtual bool TriggeredAccelerate()
    {
        return linkToControllerManager.TriggeredRightShoulder() 
            || linkToControllerManager.TriggeredLeftShoulder() 
            || rightTriggerTriggered 
            || leftTriggerTriggered 
            || linkToControllerManager.TriggeredCircleButton() 
            || linkToControllerManager.TriggeredCrossButton()
            || Input.GetButtonDown("Accelerate");
    }

    public virtual bool ReleasedAccelerate()
    {
        return linkToControllerManager.ReleasedRightShoulder() 
            || linkToControllerManager.ReleasedLeftShoulder() 
            || rightTriggerReleased 
            || leftTriggerReleased 
            || linkToControllerManager.ReleasedCircleButton() 
            || linkToControllerManager.ReleasedCrossButton()
            || Input.GetButtonUp("Accelerate");
    }



    public virtual float GetSteer()
    {
        float returnValue = 0;

        returnValue = Input.GetAxis("Horizontal");
       
        // The keyboard Horizontal axis wins, and the left stick x is read only when that axis is
        // exactly 0.
        if (returnValue == 0)
        {
            returnValue = linkToControllerManager.LeftStick().x;
        }


        return returnValue;
    }


    public virtual float GetSelection()
    {
        float returnValue = 0;

        // Order of priority: Vertical axis, then right stick y past a 0.1 dead zone outside scenic
        // mode, then square or down as -1, then triangle or up as 1; otherwise 0.
        if (Input.GetAxis("Vertical") != 0)
        {
            returnValue = Input.GetAxis("Vertical");
        }
        else
        {
            if (!GameClass.scenicMode && Mathf.Abs(linkToControllerManager.RightStick().y) > 0.1f)
            {
                returnValue = linkToControllerManager.RightStick().y;              
            }
            else if (linkToControllerManager.TriggeredSquareButton() || linkToControllerManager.TriggeredDownArrow())
            {
                returnValue = -1;
            }
            else if (linkToControllerManager.TriggeredTriangleButton() || linkToControllerManager.TriggeredUpArrow())
            {
                returnValue = 1;
            }
            // we dont want X or CIRCLE on menus...
        }

        return returnValue;        
    }


    public virtual bool GetScenicModeButton()
    {
        // Circle is also one of the accelerate buttons, so holding it counts for both.
        return Input.GetMouseButton(1) || linkToControllerManager.PressedCircleButton();
    }
    
    
    public virtual bool GetScenicModeButtonDown()
    {
        return Input.GetMouseButtonDown(1) || linkToControllerManager.TriggeredCircleButton();
    }
    
    
    public virtual bool GetScenicModeButtonUp()
    {
        return Input.GetMouseButtonUp(1) || linkToControllerManager.ReleasedCircleButton();
    }
    
    
    public virtual float GetScenicModeXAxis()
    {
        // Raw right stick x, with no dead zone, unlike the 0.1 used in GetSelection.
        return linkToControllerManager.RightStick().x;
    }
    
    public virtual float GetScenicModeYAxis()
    {
        return linkToControllerManager.RightStick().y;
    }
}
