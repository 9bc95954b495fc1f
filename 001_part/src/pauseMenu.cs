using UnityEngine;

/// <summary>
/// Pause state; the dialogue options stay hidden while the game is paused.
/// </summary>
[System.Serializable]
public class pauseMenu : MonoBehaviour
{
	public static bool paused = false;
}
