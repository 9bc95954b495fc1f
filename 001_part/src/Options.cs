/*
 * Ties menu controls to stored settings. Awake turns off the Kuwahara effect on higher quality
 * levels and applies a static audio flag that survives scene loads. Each frame the sensitivity
 * slider value is saved, and M toggles audio. A click handler wipes all saved data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using LanleLia.Save;

using Colorful;
using UnityStandardAssets.ImageEffects;

[Serializable]
public class Options : MonoBehaviour
{
    public float mSensitivity = 1;
    public Slider sensitivitySlider;
    public Button deleteButton;
    public Kuwahara kuwahara;

    public static bool audioIsOff;

    public virtual void Awake()
    {
        // Levels 0 and 1 keep whatever enabled state the Kuwahara component already has.
        if (QualitySettings.GetQualityLevel() > 1)
        {
            kuwahara.enabled = false;
        }


        if (audioIsOff)
        {
            AudioListener.pause = true;
        }
        else
        {
            AudioListener.pause = false;
        }
    }

    public virtual void Start()
    {
        sensitivitySlider.value = SaveMap.GetFloat("MouseSensitivity", 1);
    }

    // Update is called once per frame
    public virtual void Update()
    {
        // The slider value is written to storage every frame, so changes persist without calling
        // SetOptions.
        mSensitivity = sensitivitySlider.value;
        SaveMap.SetFloat("MouseSensitivity", mSensitivity);

        if (Input.GetKeyDown(KeyCode.M))
        {
            AudioListener.pause = !AudioListener.pause;
            // The flag mirrors the pause state, so the next scene's Awake restores it.
            audioIsOff = !audioIsOff;
        }
    }

    public virtual void OnClick()
    {
        SaveMap.DeleteAll();

        Debug.Log("Saves deleted");
    }


    public virtual void SetOptions()
    {
        SaveMap.SetFloat("MouseSensitivity", mSensitivity);
    }
}
