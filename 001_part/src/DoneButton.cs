/*
 * Done returns to the MAINMENU scene.
 */
using UnityEngine;

[System.Serializable]
public class DoneButton : MonoBehaviour {
	
	public virtual void Done () {
		Application.LoadLevel("MAINMENU");
	}
}
