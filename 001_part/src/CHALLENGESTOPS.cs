/*
 * Serializable container for an array of GameObjects, so Unity can store it inside other
 * components.
 */
using System;
using UnityEngine;

[Serializable]
public class CHALLENGESTOPS
{
    public GameObject[] stops;
}
