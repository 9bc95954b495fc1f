using UnityEngine;

public class CameraFollow : MonoBehaviour {
	public Transform car;
	
	private float deltaX;
	private float deltaZ;
	
	// Use this for initialization
	void Awake () {
		// The X and Z offsets are captured once in Awake; the camera height stays wherever it was
		// placed.
		deltaX = this.car.position.x - this.transform.position.x;
		deltaZ = this.car.position.z - this.transform.position.z;
	}
	
	// Update is called once per frame
	void Update () {
		// CAMERA IS FIXED, ONLY X AND Z AXIS MOVE
		transform.position = new Vector3(this.car.position.x - deltaX, this.transform.position.y, this.car.position.z - deltaZ);
	}
	
}
