/*
 * Moves a camera pivot so that it keeps a fixed horizontal offset from the player's car, and
 * drives the main camera's field of view and orientation. Outside scenic mode the FOV follows an
 * animation curve: an intro curve plays once, after which a second curve rises while accelerating
 * and falls otherwise. An optional auto-orbit drifts the pivot's angles, and every five seconds a
 * timed call may start coroutines that smoothly flip each drift direction. In scenic mode the
 * player rotates the pivot with the mouse or input axes, and a button tap without dragging cycles
 * through three FOV presets.
 */
using UnityEngine;
using System.Collections;
using System;

using LanleLia.Controller;
using UnityStandardAssets.ImageEffects;

[Serializable]
public class NewCameraFollow : MonoBehaviour
{
    public float timeFOVChange = 10;
    public float timeFOVintro = 1;
    public bool animateFOV;
    public bool introFOV;
    public bool animateCameraAngle;
    public float lerpFOV = .5f;
    public car playerCar;
    public float rotationSpeed = 2;
    public Transform cameraPivot;

    public Vector2 rotXLimits = new Vector2(-90, 90);
    public Vector2 rotYLimits = new Vector2(-20, 40);

    public float rotY = -30;

    private float deltaX, deltaZ;
    public AnimationCurve fovCurve;

    public AnimationCurve introCurve;

    ControllerManager linkToControllerManager;

    ValroNexInput linkToValronexInput;

    public virtual void Awake()
    {
        // The car-to-pivot offset is captured once on the X and Z axes only, and LateUpdate keeps
        // it constant while the pivot keeps its own height.
        deltaX = playerCar.transform.position.x - cameraPivot.position.x;
        deltaZ = playerCar.transform.position.z - cameraPivot.position.z;
        directionX = 1;
        directionY = -1;
        fovPresets = new float[3];
        fovPresets[0] = 5.5f;
        fovPresets[1] = 8;
        fovPresets[2] = 11;
    }

    private float directionX, directionY;

    public virtual void Start()
    {
        // Runs from five seconds after start, then every five seconds, until CancelInvoke stops
        // it.
        InvokeRepeating("RandomChangeDirection", 5f, 5f);
        // Both lookups require an object named LanleLiaManager that carries these components.
        linkToControllerManager = (ControllerManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(ControllerManager));
        linkToValronexInput = (ValroNexInput)GameObject.Find("LanleLiaManager").GetComponent(typeof(ValroNexInput));

        if (GameClass.scenicMode)
        {
            Camera.main.farClipPlane = 60;
        }
    }

    public float rotX;

    float[] fovPresets;

    int currentFovIndex;

    private bool mouseMoved;

    public virtual void LateUpdate()
    {
        Vector3 currentPosition;
        currentPosition = new Vector3();
        currentPosition.x = playerCar.transform.position.x - deltaX;
        currentPosition.z = playerCar.transform.position.z - deltaZ;

        currentPosition.y = cameraPivot.position.y;
        cameraPivot.position = currentPosition;

        if (!GameClass.scenicMode && animateFOV)
        {
            if (introFOV)
            {
                AnimateFOV(introCurve, timeFOVintro);
            }
            else
            {
                AnimateFOV(fovCurve, timeFOVChange);
            }
        }

        if (animateCameraAngle)
        {
            Camera.main.fieldOfView = fovCurve.Evaluate(lerpFOV);

            // Angles drift at rotationSpeed degrees per second in the current direction and stop
            // at the limits, e.g. rotX stops at 90 even while directionX stays positive.
            rotX = Mathf.Clamp(rotX + Time.deltaTime * directionX * rotationSpeed, rotXLimits.x, rotXLimits.y);
            rotY = Mathf.Clamp(rotY + Time.deltaTime * directionY * rotationSpeed, rotYLimits.x, rotYLimits.y);

            Vector3 newAngle = new Vector3(rotX, rotY, 0);
            Quaternion q = cameraPivot.rotation;
            q.eulerAngles = newAngle;
            cameraPivot.rotation = q;
        }
        else
        {
            // This cancels the repeating direction change, and only Start schedules it, so turning
            // animateCameraAngle back on later keeps whatever directions are current.
            CancelInvoke();
        }

        if (GameClass.scenicMode)
        { // INPUT KEY IN SCENIC MODE   
            // controllo se il mouse è stato premuto
            if (linkToValronexInput.GetScenicModeButtonDown())
            {
                // Pressing the button clears the drag flag; if the mouse moves before release, the
                // release below is treated as a drag rather than a tap.
                mouseMoved = false;
            }
            if (!mouseMoved)
            {
                if (linkToValronexInput.GetScenicModeButtonUp())
                {
                    // cycle fov presets
                    Camera.main.fieldOfView = fovPresets[currentFovIndex];
                    currentFovIndex++;

                    if (currentFovIndex == fovPresets.Length)
                    {
                        currentFovIndex = 0;
                    }
                }
            }// for mouse, use the get scenic mode button up
            // if we are using the mouse
            if (linkToValronexInput.GetScenicModeButton())
            {
                float upDown = Input.GetAxis("Mouse Y"); // up / down
                float leftRight = Input.GetAxis("Mouse X");   // it's mouse
				
				if(leftRight != 0 || upDown != 0 ) // if the mouse is moving
                {
                    mouseMoved = true;
                }
				rotX += upDown;
				rotY += leftRight;
				
				// Euler angles read back near 360 for a slight downward tilt, so the band 340 to
				// 393 matches -20 to 33; e.g. 400 clamps to 393, and 100 clamps to 33.
				if(rotX > 180)
                {
                    rotX = Mathf.Clamp(rotX, 340, 393);
                }
	            else
                {
                    rotX = Mathf.Clamp(rotX, -20, 33);
                    // clamping prohibit camera from getting turned upside down
				}
				
				Vector3 newAngle2 = new Vector3(rotX, rotY, 0);
				Quaternion q2 = cameraPivot.rotation;
				q2.eulerAngles = newAngle2;
				cameraPivot.rotation = q2;
				
			}
            else
            {
                // if we are using the axis
				rotX += linkToValronexInput.GetScenicModeYAxis();	// up / down
				rotY += linkToValronexInput.GetScenicModeXAxis();
				
				if(rotX > 180){
					rotX = Mathf.Clamp( rotX, 340, 393);
				}
				else{
					rotX = Mathf.Clamp( rotX, -20, 33);
				}						
				Vector3 newAngle4 = new Vector3 (rotX ,rotY , 0 ) ;
				Quaternion q4 = cameraPivot.rotation;
				q4.eulerAngles  = newAngle4;
				cameraPivot.rotation = q4;
			} 
       }        
    }


    public virtual void AnimateFOV(AnimationCurve curve, float aTime)
    {
        // At 60 fps with aTime 10, each frame moves about 0.0017, so a full sweep of the curve
        // takes ten seconds.
        float delta = Time.deltaTime / aTime;

        // && binds tighter than ||, so the intro always moves forward, and otherwise the FOV rises
        // only while accelerating with car input enabled.
        if (introFOV || linkToValronexInput.PressedAccelerate() && !playerCar.disabledCarInput)
        {
            lerpFOV += delta;
        }
        else
        {
            lerpFOV -= delta;
        }

        lerpFOV = Mathf.Clamp(lerpFOV, 0, 1);

        Camera.main.fieldOfView = curve.Evaluate(lerpFOV);


        // True once the clamped value reaches 1, which ends the intro and restarts lerpFOV at 0 so
        // the regular curve begins from its start.
        if (introFOV && lerpFOV - 1 + Mathf.Epsilon > 0)
        {
            introFOV = false;
            lerpFOV = 0;
        }

    }


    public virtual void RandomChangeDirection()
    {
        // Each axis independently has a 30% chance per call of restarting its direction flip.
        if (UnityEngine.Random.value > .7f)
        {
            StopCoroutine("ChangeDirectionX");
            StartCoroutine("ChangeDirectionX");
        }

        if (UnityEngine.Random.value > .7f)
        {
            StopCoroutine("ChangeDirectionY");
            StartCoroutine("ChangeDirectionY");
        }
    }

    public virtual IEnumerator ChangeDirectionX()
    {
        float startDirection = directionX;
        float newDirection = 0;

        // The target is the opposite sign of the current value, and an exact 0 counts as
        // non-positive and heads to 1.
        if (directionX > 0)
        {
            newDirection = -1;
        }
        else
        {
            newDirection = 1;
        }

        float t = 0;
        // The blend lasts about one second; the loop exits before t reaches 1, so the direction
        // ends close to the target but not exactly on it.
        while (t < 1)
        {
            directionX = Mathf.Lerp(startDirection, newDirection, t);
            t += Time.deltaTime;
            yield return null;
        }
    }

    public virtual IEnumerator ChangeDirectionY()
    {
        float startDirection = directionY;
        float newDirection = 0;

        if (directionY > 0)
        {
            newDirection = -1;
        }
        else
        {
            newDirection = 1;
        }

        float t = 0;
        while (t < 1)
        {
            directionY = Mathf.Lerp(startDirection, newDirection, t);
            t += Time.deltaTime;
            yield return null;
        }
    }
}
