/*
 * A serializable holder for a car reference, two boolean flags and an FMOD Studio event emitter.
 */
using UnityEngine;

[System.Serializable]
public class CHALLENGE7
{
    public car police;

    public bool arrested;

    public bool arrestDone;

    public FMODUnity.StudioEventEmitter sirenSound;
}
