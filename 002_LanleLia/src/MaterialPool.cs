/*
 * Caches one material per texture name, cloned on the first request from the caller's material
 * with that texture. Emission is switched on that shared material for scenic and non-scenic use.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialPool : MonoBehaviour
{
	private static bool debugLog = false;

	private static Dictionary<string, Material> cachedMaterials = new Dictionary<string, Material>();

	private static Shader unlitShader = null;

	private static Color emissionColor = new Color(0.09f, 0.09f, 0.09f);

	/// <summary>
	/// Lookup is by texture name alone, so later calls return the cached clone whatever
	/// currentMaterial they pass. On first creation, scenic mode keeps currentMaterial's emission
	/// instead of applying emissionColor.
	/// </summary>
	public static Material getMaterial(Texture texture, Material currentMaterial, bool scenicMode)
	{
		if (cachedMaterials.ContainsKey(texture.name))
		{
			Material result = cachedMaterials[texture.name];
			// Cached materials are shared. Non-scenic calls turn emission off on the shared
			// instance, and scenic calls turn it back on.
			if (!scenicMode)
			{
				result.SetColor("_EmissionColor", Color.black);
				result.DisableKeyword("_EMISSION");
			}
			else
			{
				result.SetColor("_EmissionColor", emissionColor);
				result.EnableKeyword("_EMISSION");
			}
			return result;
		}
		Material material = new Material(currentMaterial);
		material.mainTexture = texture;
		if (!scenicMode)
		{
			material.SetColor("_EmissionColor", Color.black);
			material.DisableKeyword("_EMISSION");
		}
		cachedMaterials.Add(texture.name, material);
		if (debugLog)
		{
			Debug.Log("MaterialPool: created new material " + texture.name);
		}
		return material;
	}
}
