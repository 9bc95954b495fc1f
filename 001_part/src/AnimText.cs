/*
 * Every frame the timer grows by the frame time. Once it passes frequency seconds, the logo shows
 * a random sprite and the timer restarts.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AnimText : MonoBehaviour
{
	public Sprite[] spritesSR;
	public Image logo;
	
	public float frequency = 0.5f; //frequency of the changing of logos
	
	public float t = 0; //local timer
	
	public virtual void Update()
	{
		t+= Time.deltaTime;
		if(t>frequency)
		{
			AnimateLogo();
			t=0;
		}
	}
	
	public virtual void AnimateLogo()
	{
		// The upper bound is exclusive, so any index can be picked, including the sprite already
		// shown.
		logo.sprite = spritesSR[Random.Range(0, spritesSR.Length)];
	}
	
}
