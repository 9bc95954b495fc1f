/*
 * A serializable holder for one integer field, which Unity can serialize when another object holds
 * it.
 */
using UnityEngine;

[System.Serializable]
public class CHALLENGE2
{
    public int maxCollisions;
}
