/*
 * A serializable pair of float fields, a maximum and an elapsed value, with no behaviour of its
 * own.
 */
using UnityEngine;

[System.Serializable]
public class CHALLENGE4
{
    public float maxTime;
    public float elapsedTime;
}
