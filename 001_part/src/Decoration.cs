/*
 * Sets up the look of one placed decoration and, for billboards, keeps it turned toward the
 * camera. Initialize checks the configured ranges, then picks a texture and an optional alternate
 * material, either at random or from a given randomValue. It routes the texture through
 * MaterialPool and switches on a child light at night. Update does nothing until Initialize has
 * run; after that it keeps the billboard matching the main camera's rotation while scenic mode is
 * on, and otherwise disables the component.
 */
using System;
using UnityEngine;

[Serializable]
public class Decoration : MonoBehaviour
{
    public DECORATIONTYPES decorationType;

    public TERRAINTYPES terrainType;

    public bool unique;

    public Vector2 distanceFromStart = new Vector2(0f, 0.75f);

    public float distanceFromRoadCenter;

    /// <summary>
    /// Index 0 is the 2D mesh and index 1 the billboard mesh, whose parent transform is the part
    /// that gets rotated.
    /// </summary>
    public Renderer[] decorationMeshes;

    public Texture2D[] decorationTextures;

    /// <summary>
    /// Index into decorationMeshes of the mesh that receives the alternate material.
    /// </summary>
    public int alternateColorMeshIndex;

    public Material[] alternateColorMaterials;

    public bool randomRotation;

    public float randomSize;

    public float rarity;

    public int series;

    public Decoration[] serieVariant;

    public int rowSpawnMin;

    public float rowSpawnMax = float.PositiveInfinity;

    public bool avoidGrid;

    public RoadBlock assignedToRoadblock;

    public string pointOfInterest;

    private Transform billTransform;

    private bool initialized;

    public virtual void Initialize(bool firstTime, float randomValue)
    {
        Texture2D texture2D = null;
        Renderer renderer = null;
        // Out-of-range values are only logged, and Initialize carries on.
        if (distanceFromStart.x > 0.75f || distanceFromStart.x < 0f || distanceFromStart.y > 0.75f || distanceFromStart.y < 0f)
        {
            Debug.LogError(base.gameObject.name + " road distance needs to be between 0 and 0.75");
        }
        if (rarity > 1f || rarity < 0f)
        {
            Debug.LogError(base.gameObject.name + " rarity needs to be between 0 and 1");
        }
        if (decorationType == DECORATIONTYPES.is2D)
        {
            if (firstTime)
            {
                texture2D = decorationTextures[UnityEngine.Random.Range(0, decorationTextures.Length)];
            }
            else
            {
                // With firstTime false, randomValue must lie in [0, 1). For example, 0.6 with 5
                // textures picks index 3, while 1.0 would index past the end; the same value
                // always repeats the same choice.
                texture2D = decorationTextures[Mathf.FloorToInt(randomValue * decorationTextures.Length)];
            }
            renderer = decorationMeshes[0].GetComponent<Renderer>();
            renderer.sharedMaterial = MaterialPool.getMaterial(texture2D, renderer.material, false);
        }
        if (decorationType == DECORATIONTYPES.isBillboard)
        {
            if (firstTime)
            {
                texture2D = decorationTextures[UnityEngine.Random.Range(0, decorationTextures.Length)];
            }
            else
            {
                texture2D = decorationTextures[Mathf.FloorToInt(randomValue * decorationTextures.Length)];
            }
            renderer = decorationMeshes[1].GetComponent<Renderer>();
            renderer.sharedMaterial = MaterialPool.getMaterial(texture2D, renderer.material, GameClass.scenicMode && !PaletteManager.isNightTime);
            billTransform = decorationMeshes[1].transform.parent;
            // Faces the camera once here; Update keeps it turned only in scenic mode.
            billTransform.rotation = Camera.main.transform.rotation;
        }
        if (alternateColorMaterials.Length != 0)
        {
            if (firstTime)
            {
                decorationMeshes[alternateColorMeshIndex].material = alternateColorMaterials[UnityEngine.Random.Range(0, alternateColorMaterials.Length)];
            }
            else
            {
                decorationMeshes[alternateColorMeshIndex].material = alternateColorMaterials[Mathf.FloorToInt(randomValue * alternateColorMaterials.Length)];
            }
        }
        if (PaletteManager.isNightTime)
        {
            Light nightLight = GetComponentInChildren<Light>();
            if (nightLight != null)
            {
                nightLight.enabled = true;
            }
        }
        // Set last, so Update leaves the component alone until setup is done.
        initialized = true;
    }

    public virtual void Update()
    {
        if (initialized)
        {
            if (GameClass.scenicMode && billTransform)
            {
                billTransform.rotation = Camera.main.transform.rotation;
            }
            else
            {
                // A disabled behaviour gets no further Update calls, so the billboard keeps its
                // last rotation even if scenic mode turns on later.
                base.enabled = false;
            }
        }
    }
}
