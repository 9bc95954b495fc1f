/*
 * A serializable holder for a single reference to a car object.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CHALLENGE3
{
    public car rival;
}
