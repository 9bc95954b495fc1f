using UnityEngine;

/// <summary>
/// A full-screen plane that fades to black and back. alpha is 0 when clear and 1 when covered; it
/// moves by fadeSpeed per second in fadeDir (1 fades out, -1 fades in, 0 holds) and is shown as the
/// alpha of the plane's material colour.
/// </summary>
[System.Serializable]
public class FadeInOut : MonoBehaviour
{
	public Renderer fadePlane;
	public float fadeSpeed = 0.5f;
	public float alpha = 1f;
	public int fadeDir = -1;

	public virtual void Update()
	{
		alpha = Mathf.Clamp01(alpha + fadeDir * fadeSpeed * Time.deltaTime);
		Color color = fadePlane.material.color;
		color.a = alpha;
		fadePlane.material.color = color;
	}

	public virtual void fadeOut()
	{
		fadeDir = 1;
	}
}
