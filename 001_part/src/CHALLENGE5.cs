/*
 * Serializable data around one Traffic reference: a boolean flag, two integer distance limits and
 * a color.
 */
using UnityEngine;

[System.Serializable]
public class CHALLENGE5
{
    public Traffic terrorist;

    public bool terroristLost;
    public int maxIndexDistance;

    // in wu
    public int maxDistanceAbs;

    public Color carColor;
}
