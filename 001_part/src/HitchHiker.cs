using UnityEngine;

/// <summary>
/// Marks the hitchhiker standing on a stop block, so the mission can hide it once its stop is done.
/// </summary>
[System.Serializable]
public class HitchHiker : MonoBehaviour
{
}
