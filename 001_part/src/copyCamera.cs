/*
 * Copies the main camera's field of view onto this object's camera every frame, except while the
 * follow script's introFOV flag is set.
 */
using LanleLia.Controller;
using LanleLia.Save;
using LanleLia.Utility;
using UnityEngine;

[System.Serializable]
public class copyCamera : MonoBehaviour { 
    public NewCameraFollow mainCameraFollow;
    public Camera mainCamera;
	// Use this for initialization
	public virtual void Start () {
        // This replaces any camera assigned in the inspector with the camera on the follow
        // script's object.
        mainCamera = mainCameraFollow.GetComponent<Camera>();	
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if (!mainCameraFollow.introFOV)
        {
            GetComponent<Camera>().fieldOfView = mainCamera.fieldOfView;

        }
	}
}
