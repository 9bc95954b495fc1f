/*
 * A Unity component that stores one position vector and one scale vector.
 */
using UnityEngine;

[System.Serializable]
public class MenuBackgroundPosition : MonoBehaviour {
	public Vector3 Map_Pos;
	public Vector3 Map_Scale;
}
