/*
 * A serializable holder for an array of Texture2D backgrounds, which may be empty.
 */
using UnityEngine;

[System.Serializable]
public class epilogue
{
    public Texture2D[] backgrounds;
}
