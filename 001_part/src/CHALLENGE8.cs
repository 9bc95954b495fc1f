/*
 * Serializable race data: the racers, start and end objects, lights and FMOD sound emitters.
 */
using UnityEngine;

[System.Serializable]
public class CHALLENGE8
{
    public car[] racers;
    public GameObject raceEnd;
    public CheckRaceEnd checkRaceEnd;
    public GameObject raceStart;

    /// <summary>
    /// New instances start at 4, and Unity replaces this with any value already serialized for the
    /// field.
    /// </summary>
    public int currentPosition = 4;

    public GameObject[] raceLights;
    public FMODUnity.StudioEventEmitter lightsSound;
    public FMODUnity.StudioEventEmitter startSound;
}
