using UnityEngine;

//
// A basic CC script doing nothing by itself other than being a class library.
// Allows to share some functions, etc.
//
[RequireComponent(typeof(Camera)), AddComponentMenu("")]
public class CC_Base : MonoBehaviour
{
	public Shader shader;

	protected Material _material;
	protected Material material
	{
		get
		{
			// The material is built from the shader on first use. DontSave keeps it out of saved
			// scenes.
			if (_material == null)
			{
				_material = new Material(shader);
				_material.hideFlags = HideFlags.DontSave;
			}

			return _material;
		}
	}

	public static bool IsLinear()
	{
		return (QualitySettings.activeColorSpace == ColorSpace.Linear);
	}

	protected virtual void Start()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}

		// Disable the filter if the shaders can't run on the users graphics card
		if (!shader || !shader.isSupported)
			enabled = false;
	}

	protected virtual void OnDisable()
	{
		// The material is destroyed when the filter is disabled, and the next access builds a new
		// one.
		if (_material) DestroyImmediate(_material);
	}
}
