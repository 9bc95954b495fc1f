/*
 * Animates one title-sequence character on its renderer's material. The caller sets the textures,
 * duration, fadeTime and fadeout, then calls Initialize, which loads the four textures into
 * material slots, resets the detail texture offset and starts Animate. Each frame Animate fades
 * alpha in over fadeTime, grows the scale and scrolls the detail texture, and fades out at the end
 * unless fadeout is false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class titleSeqAnimation : MonoBehaviour
{
	public Material titMaterial;
	private float offset;
	public Texture2D maskTexture;
	public Texture2D occlTexture;
	public Texture2D emisTexture;
	public Texture2D BGTexture;
	public bool fadeout = true;

	[HideInInspector]
	public float fadeTime;
	[HideInInspector]
	public float duration;

	public float bgOffsetSpeed = 50f;

	public virtual void Initialize()
	{
		titMaterial = GetComponent<Renderer>().material;
		titMaterial.SetTexture("_MainTex", maskTexture);
		titMaterial.SetTexture("_OcclusionMap", occlTexture);
		titMaterial.SetTexture("_EmissionMap", emisTexture);
		titMaterial.SetTexture("_DetailAlbedoMap", BGTexture);
		offset = 0;
		titMaterial.SetTextureOffset("_DetailAlbedoMap", new Vector2(0,0));
		StartCoroutine(Animate());
	}

	public virtual IEnumerator Animate()
	{
		float t = 0;
		Color mainColor = titMaterial.color;
		mainColor.a = 0;

		while(t < duration)
		{
			t += Time.deltaTime;
			if(t < fadeTime)
			{
				mainColor.a = t / fadeTime;
			}
			
			// Both growth and scroll use deltaTime / (100 - bgOffsetSpeed): with 50, scale grows
			// about 2% per second, compounding, and the offset moves 0.02 per second.
			transform.localScale = transform.localScale * (1 + Time.deltaTime / (100 - bgOffsetSpeed));

			offset += Time.deltaTime / (100 - bgOffsetSpeed);
			titMaterial.SetTextureOffset("_DetailAlbedoMap", new Vector2(offset,0));

			if(t > duration - fadeTime && fadeout)
			{
				mainColor.a = 1 - (t - (duration - fadeTime)) / fadeTime;
			}
			titMaterial.SetColor("_Color", mainColor);

			yield return null;
		}
	}
}
