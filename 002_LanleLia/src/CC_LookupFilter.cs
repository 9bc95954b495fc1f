using UnityEngine;

//
// This filter converts an input color to another one using the provided lookup table
// (a.k.a. a Color Lookup Map).
//
// Ideally this would be called after all the other effects (tonemapping, grading...)
// as a "Film & Color Grading" filter converting a "color space" to another one (just like
// typical 1D LUTs).
//
[ExecuteInEditMode]
[AddComponentMenu("Colorful/Lookup Filter (Color Grading)")]
public class CC_LookupFilter : CC_Base
{
	[Range(0f, 1f)]
	public float amount = 1f;
	public Texture lookupTexture;

	protected virtual void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// Without a lookup texture the frame is copied through unchanged, so the shader is never
		// used.
		if (lookupTexture == null)
		{
			Graphics.Blit(source, destination);
			return;
		}

		material.SetTexture("_LookupTex", lookupTexture);
		material.SetFloat("_Amount", amount);
		// Shader pass 1 is used in linear colour space and pass 0 in gamma space.
		Graphics.Blit(source, destination, material, CC_Base.IsLinear() ? 1 : 0);
	}
}
