/*
 * Serializable data with a RoadBlock reference that is kept out of the Inspector, plus a color.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CHALLENGE9
{
    [HideInInspector] public RoadBlock hospitalStop;
    public Color carColor;
}
