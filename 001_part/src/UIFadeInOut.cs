using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI version of FadeInOut, on a full-screen Image: FadeOut darkens it to black from where it
/// is, FadeIn starts from black and clears it, both at fadeSpeed per second.
/// </summary>
[System.Serializable]
public class UIFadeInOut : MonoBehaviour
{
	public float fadeSpeed = 1f;

	Image image;
	float alpha;
	int fadeDir;

	public virtual void Awake()
	{
		image = GetComponent<Image>();
		alpha = image.color.a;
	}

	public virtual void Update()
	{
		alpha = Mathf.Clamp01(alpha + fadeDir * fadeSpeed * Time.deltaTime);
		Color color = image.color;
		color.a = alpha;
		image.color = color;
	}

	public virtual void FadeIn()
	{
		alpha = 1f;
		fadeDir = -1;
	}

	public virtual void FadeOut()
	{
		fadeDir = 1;
	}
}
