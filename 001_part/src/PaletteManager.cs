/*
 * Tints shared materials by blending the colour sets of two locations, and sets the lighting and
 * camera effects for the night, black-and-white and 1978 modes. Awake records every material's
 * starting colour in a fixed order, turns on the camera effects for the active modes, sets up day
 * or night lighting, and picks a sun-angle pair from the start location. Each frame, Update blends
 * toward the end location, or toward the secondary location while the car is on a branch, by
 * elapsed time or by road progress. During challenges the same progress also turns the sun.
 * OnDestroy writes back the recorded colours in the order Awake stored them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using LanleLia.Save;
using UnityStandardAssets.ImageEffects;

[Serializable]
public class LOCATIONSCOLORS
{
    /// <summary>
    /// Entries are read by casting a location to int, so entry n must describe the location with
    /// value n; the colour arrays run parallel to the matching material arrays.
    /// </summary>
    public LOCATIONS locationName;
    public Color[] mainColors;
    public Color[] secondaryColors;
    public Color[] alternateColors;
    public Material seaMaterial;
}

[Serializable]
public class SUNANGLES
{
    /// <summary>
    /// Euler angles; the sun is rotated from the start angle to the end angle as road progress goes
    /// from 0 to 1.
    /// </summary>
    public Vector3 startSunAngle;
    public Vector3 endSunAngle;
}

[Serializable]
public class PaletteManager : MonoBehaviour
{	
    public DecorationsGenerator decGen;
    public RoadGenerator roadGen;
    public float dayLength;
    public Material[] mainMaterials;
    public Material[] secondaryMaterials;
    public Material[] alternateMaterials;
    public Material transparentMaterial;
    public Material carLightsMaterial;

    public int cameraColorIndex;
    public int transparentMaterialIndex;
    public Material carStopsMaterial;
    public Color carStopsColor;
    public Material carWindowsMaterial;
    public Color carWindowsColor;
    public int emittiveMatIndex;
    public Texture nightWindowTexture;
    public Color nightShadowColor;
    public Color dayShadowColor;
    public Color nightSunColor;
    public Light sun;
    public FastBloom bloom;
    public static bool isNightTime;
    public static bool blackWhiteMode;
    public static bool _1978Mode;
    public GameObject guiCamera;

    private List<Color> startColor;
    private Material originalSeaMat;
    private GameObject sea;

    public LOCATIONSCOLORS[] locationsColors;

    public SUNANGLES[] sunAnglesPerLevel;
    private Vector3 startSunAngle;
    private Vector3 endSunAngle;

    /// <summary>
    /// Once true, colours blend from their current value rather than from the start palette;
    /// nothing in this class sets it back to false.
    /// </summary>
    private bool relativeLerp;

    public bool distanceBased;

    public virtual void Awake()
    {
        // The order here (main, secondary, alternate, transparent, car lights) must match the
        // order in which OnDestroy reads the list back.
        startColor = new List<Color>();

        for (int i = 0; i < mainMaterials.Length; i++)
        {
            startColor.Add(mainMaterials[i].color);
        }

        for (int i = 0; i < secondaryMaterials.Length; i++)
        {
            startColor.Add(secondaryMaterials[i].color);
        }

        for (int i = 0; i < alternateMaterials.Length; i++)
        {
            startColor.Add(alternateMaterials[i].color);
        }

        startColor.Add(transparentMaterial.color);
        startColor.Add(carLightsMaterial.color);

        // Requires at least four secondary materials; the entry at index 3 is put back in
        // OnDestroy.
        originalSeaMat = secondaryMaterials[3];

        if (GameClass.scenicMode)
        {
            RenderSettings.fog = true;
        }

        if (blackWhiteMode && !_1978Mode)
        {
            // Black-and-white alone turns on only the non-fisheye VHS effects plus grayscale,
            // while 1978 mode turns on the fisheye ones; with both on, fisheye VHS and grayscale
            // are used.
            foreach (postVHSPro fx in guiCamera.GetComponents(typeof(postVHSPro)))
            {
                if (!fx.fisheyeOn)
                {
                    fx.enabled = true;
                }
            }
            Grayscale gs = (Grayscale)guiCamera.GetComponent(typeof(Grayscale));
            gs.enabled = true;
        }

        if (_1978Mode && !blackWhiteMode)
        {

            foreach (postVHSPro fx in guiCamera.GetComponents(typeof(postVHSPro)))
            {
                if (fx.fisheyeOn)
                {
                    fx.enabled = true;
                }
            }
        }

        if (_1978Mode && blackWhiteMode)
        {

            foreach (postVHSPro fx in guiCamera.GetComponents(typeof(postVHSPro)))
            {
                if (fx.fisheyeOn)
                {
                    fx.enabled = true;
                }
            }

            Grayscale gs = (Grayscale)guiCamera.GetComponent(typeof(Grayscale));
            gs.enabled = true;
        }

        if (isNightTime)
        {
            RenderSettings.ambientLight = nightShadowColor;
            bloom.enabled = true;
            sun.color = nightSunColor;
            sun.shadows = LightShadows.None;
            // At night the emissive material glows in the car-light colour with the night window
            // texture, and the car lights, stop lights and windows have emission turned on.
            mainMaterials[emittiveMatIndex].SetColor("_EmissionColor", carLightsMaterial.color);
            mainMaterials[emittiveMatIndex].SetTexture("_EmissionMap", nightWindowTexture);

            carLightsMaterial.SetColor("_EmissionColor", carLightsMaterial.color);
            carLightsMaterial.EnableKeyword("_EMISSION");

            carStopsMaterial.SetColor("_EmissionColor", carStopsColor);
            carStopsMaterial.EnableKeyword("_EMISSION");

            carWindowsMaterial.SetColor("_EmissionColor", carWindowsColor);
            carWindowsMaterial.EnableKeyword("_EMISSION");
        }
        else
        {
            RenderSettings.ambientLight = dayShadowColor;
            sun.enabled = true;
            bloom.enabled = false;

            // By day all four emissions are set to black, which turns the glow off without
            // changing the shader keywords.
            mainMaterials[emittiveMatIndex].SetColor("_EmissionColor", Color.black);
            mainMaterials[emittiveMatIndex].SetTexture("_EmissionMap", null);

            carLightsMaterial.SetColor("_EmissionColor", Color.black);
            carStopsMaterial.SetColor("_EmissionColor", Color.black);
            carWindowsMaterial.SetColor("_EmissionColor", Color.black);
        }

        // Circeo uses pair 0, Civitavecchia and Bracciano use 1, Piombino and Siena use 2, and any
        // other location falls back to 0, so at least three pairs are needed.
        int sunAnglesIndex = 0;

        if (MissionManager.startLocation == LOCATIONS.Circeo_l0)
        {
            sunAnglesIndex = 0;
        }
        else if (MissionManager.startLocation == LOCATIONS.Civitavecchia_l1 || MissionManager.startLocation == LOCATIONS.Bracciano_l2)
        {
            sunAnglesIndex = 1;
        }
        else if (MissionManager.startLocation == LOCATIONS.Piombino_l3 || MissionManager.startLocation == LOCATIONS.Siena_l4)
        {
            sunAnglesIndex = 2;
        }

        startSunAngle = sunAnglesPerLevel[sunAnglesIndex].startSunAngle;
        endSunAngle = sunAnglesPerLevel[sunAnglesIndex].endSunAngle;

    }

    public virtual void Start()
    {
        sea = GameObject.Find("SEA");
        if (sea)
        {
            // The scene object named SEA, if present, takes the sea material of the start
            // location.
            sea.GetComponent<Renderer>().sharedMaterial = locationsColors[((int)decGen.startLocation)].seaMaterial;
        }
    }

    public virtual void Update()
    {
        if (roadGen.playerCar.onBranch)
        {
            relativeLerp = true;
            PaletteAssign(decGen.startLocation, decGen.secondaryLocation);
        }
        else
        {
            PaletteAssign(decGen.startLocation, decGen.endLocation);
        }

        // The transparent material and the camera background follow the freshly blended secondary
        // colours at the chosen indices.
        transparentMaterial.color = secondaryMaterials[transparentMaterialIndex].color;
        Camera.main.backgroundColor = secondaryMaterials[cameraColorIndex].color;

        if (GameClass.scenicMode)
        {
            if (isNightTime)
            {
                Camera.main.backgroundColor = nightSunColor;
                RenderSettings.fogColor = nightSunColor;
            }
            else
            {
                RenderSettings.fogColor = secondaryMaterials[cameraColorIndex].color;
            }
        }

        if (isNightTime)
        {
            // Reapplied every frame because the car-light colour can change at runtime.
            mainMaterials[emittiveMatIndex].SetColor("_EmissionColor", carLightsMaterial.color);
        }
    }

    public virtual void PaletteAssign(LOCATIONS startLocation, LOCATIONS endLocation)
    {
        // Time-based by default: with dayLength 300, 150 s after the level loads gives 0.5; past
        // dayLength the value exceeds 1, and Color.Lerp clamps it.
        float lerpPercentage = Time.timeSinceLevelLoad / dayLength;
        float distance = 0;

        if (distanceBased)
        {
            if (roadGen.playerCar.onBranch)
            {
                // On a branch, with forkPosition 0.6 and a traffic position of 0.5, lerpPercentage
                // is 0.4 × 0.5 / 5 = 0.04 and distance is 0.6 + 0.4 × 0.5 = 0.8.
                lerpPercentage = (1f - roadGen.forkPosition) * roadGen.GetTrafficPosition(true, roadGen.secondary_road_length) / 5;
                distance = roadGen.forkPosition + (1f - roadGen.forkPosition) * roadGen.GetTrafficPosition(true, roadGen.secondary_road_length);
            }
            else
            {
                distance = roadGen.GetTrafficPosition(true, roadGen.primary_road_length);
                lerpPercentage = distance;
            }
        }

        UpdateColors(mainMaterials, locationsColors[((int)startLocation)].mainColors, locationsColors[((int)endLocation)].mainColors, lerpPercentage);
        UpdateColors(secondaryMaterials, locationsColors[((int)startLocation)].secondaryColors, locationsColors[((int)endLocation)].secondaryColors, lerpPercentage);
        UpdateColors(alternateMaterials, locationsColors[((int)startLocation)].alternateColors, locationsColors[((int)endLocation)].alternateColors, lerpPercentage);

        // Use the sun in challenges
        if (MissionManager.challenge != ChallengeTypes.NONE)
        {
            // distance stays 0 unless distanceBased is set, in which case the sun remains at the
            // start angle.
            sun.transform.rotation = Quaternion.Slerp(Quaternion.Euler(startSunAngle), Quaternion.Euler(endSunAngle), distance);
        }
    }

    public virtual void UpdateColors(Material[] materials, Color[] startColors, Color[] endColors, float percentage)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            // If the material array is longer than either colour array, the loop exits on its
            // first pass and no material in that group is recoloured.
            if (materials.Length > startColors.Length || materials.Length > endColors.Length)
            {
                break;
            }

            if (relativeLerp)
            {
                // The blend starts from the current colour, so it closes a fixed share of the
                // remaining gap each frame; at 0.04 it covers 4% of what is left, approaching the
                // end colour gradually.
                materials[i].color = Color.Lerp(materials[i].color, endColors[i], percentage);
            }
            else
            {
                materials[i].color = Color.Lerp(startColors[i], endColors[i], percentage);
            }
        }
    }

    // reset materials
    public virtual void OnDestroy()
    {
        int index = 0;
        for (int i = 0; i < mainMaterials.Length; i++)
        {
            mainMaterials[i].color = startColor[index];
            index++;
        }

        for (int i = 0; i < secondaryMaterials.Length; i++)
        {
            secondaryMaterials[i].color = startColor[index];
            index++;
        }

        for (int i = 0; i < alternateMaterials.Length; i++)
        {
            alternateMaterials[i].color = startColor[index];
            index++;
        }

        // The last two stored entries belong to the transparent and car-light materials, matching
        // their order in Awake.
        transparentMaterial.color = startColor[index];
        index++;
        carLightsMaterial.color = startColor[index];
        index++;

        secondaryMaterials[3] = originalSeaMat;

        Debug.Log("Reset materials");
    }
}
