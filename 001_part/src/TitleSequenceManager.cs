/*
 * Plays the opening title sequence: the theme music starts partway in and fades up, then one
 * shared character object is reconfigured for each entry of charsProperties while parallel
 * coroutines fade that entry's credit text and background. Awake hides the whole object unless the
 * static showTitles flag (or debugTitles in an editor debug build) allows it, so Start never runs
 * otherwise. The text and background coroutines read currentAnim.duration every frame, so they
 * follow whatever entry the sequence loop last set. After the last entry the music and screen fade
 * out, MissionManager statics are set and the LEVEL scene loads.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using LanleLia.Text;
using System;
using FMODUnity;

[Serializable]
public class TitleSequenceManager : MonoBehaviour
{
	public StudioEventEmitter openingTheme;
	public int startSecond = 53;
	public float waitTime = 3f;

	private TextManager textmanager;

	public GameObject character;
	public FadeInOut fadeOut;
	public Texture2D[] BGS;
	public Renderer BG;
	public float BGfade = 0.3f;
	public CHARPROPERTIES[] charsProperties = new CHARPROPERTIES[10];
	public TextMeshProUGUI openingCreditsText;
	public float textVertScrollSpeed = 3f;

	[HideInInspector]
	public float textPosY;

	public float charDuration = 1f;
	public float charFadeTime = 1f;
	public float logoDuration = 5f;
	public float finalFadeDuration = 4f;

	public GameObject currentChar;
	public titleSeqAnimation currentAnim;
	public static bool showTitles = false;
	public bool debugTitles = true;
	public float pauseTime = 0.5f;
	public float charPositionX = 200;
	public float charLocalScaleX = 480;
	public float charLocalScaleY = 270;

#region UnityEvents

	public virtual void Awake()
	{
		// when in debug mode and editor, start the title sequence
		if(!showTitles && Debug.isDebugBuild && Application.isEditor)
		{
			showTitles = debugTitles;
		}
		this.gameObject.SetActive(showTitles); // turn off the object that plays back opening notes if not showing the titles
	}
	
	public virtual void Start()
	{
		openingTheme.Play();
		openingTheme.SetTimelinePosition(startSecond * 1000); // position in milliseconds
		// Fades the theme's volume parameter in over one second.
		StartCoroutine(FadeAudio(false, 1));
		
		textmanager = TextManager.GetInstance();

		openingCreditsText.text = "";
		Color color = BG.material.color;
		color.a = 0;
		BG.material.color = color;

		// Remembers the text's starting height so FadeTitle can reset the scroll for every entry.
		textPosY = openingCreditsText.rectTransform.position.y;

		if(textmanager.needSpecialFont())
		{
			// sync all text components
			ChangeFont[] textComponents = this.GetComponentsInChildren<ChangeFont>(true);
			foreach (ChangeFont textC in textComponents)
			{
				textC.ChangeFontToArial();
			}
		}
		StartCoroutine(DoTitleSequence());
	}

#endregion

	public virtual IEnumerator DoTitleSequence()
	{
		yield return new WaitForSeconds(waitTime);

		// A single character instance is reused for every entry; only its textures, scale and
		// position change.
		currentChar = Instantiate(character, new Vector3(charPositionX, 0, 0), Quaternion.identity);
		currentAnim = currentChar.GetComponent<titleSeqAnimation>();
		
		// pauseTime is zeroed for the first pass so the pause only falls between entries, then
		// restored from savePauseTime at the top of every later pass.
		float savePauseTime = pauseTime;
		pauseTime = 0;
		bool right = true;
		for (int i = 0; i < charsProperties.Length; i++)
		{
			if(pauseTime > 0)
				yield return new WaitForSeconds(pauseTime);
			pauseTime = savePauseTime;

			// Entries alternate sides: even indexes stand on the right at +charPositionX, odd ones
			// are mirrored with a negative X scale at -charPositionX. Index 10 onward is the
			// centred logo; with the default array of 10 entries the loop never reaches it.
			if(i < 10)
			{
				if(right)
				{
					currentChar.transform.localScale = new Vector3(charLocalScaleX, charLocalScaleY, 1);
					currentChar.transform.position = currentChar.transform.position.SetX(charPositionX);
				}
				else
				{
					currentChar.transform.localScale = new Vector3(-charLocalScaleX, charLocalScaleY, 1); // fliped
					currentChar.transform.position = currentChar.transform.position.SetX(-charPositionX);
				}
			}
			else // for the child logo
			{
				currentChar.transform.localScale = new Vector3(charLocalScaleX, charLocalScaleY, 1);
				currentChar.transform.position = currentChar.transform.position.SetX(0f);
			}

			currentAnim.maskTexture = charsProperties[i].maskTexture;
			currentAnim.occlTexture = charsProperties[i].occlTexture;
			currentAnim.emisTexture = charsProperties[i].emisTexture;
			currentAnim.BGTexture = charsProperties[i].BGTexture;
			
			// Durations: indexes 0-8 get charDuration, index 9 gets two seconds more (3 s with the
			// default 1 s), and the logo gets logoDuration without its fade-out.
			if(i < 9)
				currentAnim.duration = charDuration;
			else if(i == 9) // extended last character's duration
				currentAnim.duration = charDuration + 2f;
			else
			{
				currentAnim.duration = logoDuration;
				currentAnim.fadeout = false;
			}
			currentAnim.fadeTime = charFadeTime;
			currentAnim.Initialize();

			if(i < 10) // skip the last, which is the child logo
			{
				StartCoroutine(FadeTitle(right, i)); // text on screen
			}
			// BGS is indexed by the same i, so it needs an entry for every charsProperties index.
			StartCoroutine(FadeBG(i)); // bg in the back
			
			// wait till the duration for the char ends, so it can proceed to the next char sequence
			if(i < 10)
				yield return new WaitForSeconds(currentAnim.duration);
			else
				yield return new WaitForSeconds(currentAnim.duration - finalFadeDuration);

			right = !right;
		}

		// The logo only waited duration - finalFadeDuration (5 - 4 = 1 s by default), so this fade
		// covers its remaining four seconds. Audio fades over finalFadeDuration - 1 seconds,
		// ending one second before the scene loads.
		StartCoroutine(FadeAudio(true, finalFadeDuration - 1));
		fadeOut.fadeOut();
		yield return new WaitForSeconds(finalFadeDuration);
		
		MissionManager.showPostcard = false;
		MissionManager.selectedScene = 1;
		SceneManager.LoadSceneAsync("LEVEL");
	}

	public virtual IEnumerator FadeTitle(bool right, int i)
	{
		float t = 0;
		Color mainColor = openingCreditsText.color;
		mainColor.a = 0;
		// Credit line: the localized titString upper-cased, then titName in bold at 18 points
		// larger on the next line.
		openingCreditsText.text = textmanager.GetText(charsProperties[i].titString).ToUpper() + "\n<size=+18><b>" + charsProperties[i].titName + "</b></size>";
		openingCreditsText.text = openingCreditsText.text.Replace("<br>", "\n");
		openingCreditsText.rectTransform.position = openingCreditsText.rectTransform.position.SetY(textPosY);
		// Text is left-aligned when the character stands on the right, right-aligned when it
		// stands on the left.
		if(right)
		{
			openingCreditsText.alignment = TextAlignmentOptions.Left;
		}
		else
		{
			openingCreditsText.alignment = TextAlignmentOptions.Right;
		}
		
		// Alpha rises over charFadeTime and falls over the last charFadeTime of the duration; when
		// both apply the later branch wins. With duration 3 and fade 1: t = 0.5 gives 0.5, t = 2.5
		// gives 1 - 0.5 = 0.5. Meanwhile the text drifts down textVertScrollSpeed units per
		// second.
		while(t < currentAnim.duration)
		{
			t += Time.deltaTime;
			if(t < charFadeTime)
			{
				mainColor.a = t / charFadeTime;
			}

			openingCreditsText.rectTransform.position = openingCreditsText.rectTransform.position.SetY(openingCreditsText.rectTransform.position.y - Time.deltaTime * textVertScrollSpeed);

			if(t > currentAnim.duration - charFadeTime)
			{
				mainColor.a = 1 - (t - (currentAnim.duration - charFadeTime)) / charFadeTime;
			}
			
			openingCreditsText.color = mainColor;

			yield return null;
		}
	}

	public virtual IEnumerator FadeBG(int i)
	{
		float t = 0;
		BG.material.SetTexture("_MainTex", BGS[i]);
		// Each entry gets a random tint with every channel between 0.5 and 1.
		Color mainColor = new Color(UnityEngine.Random.Range(0.5f, 1), UnityEngine.Random.Range(0.5f, 1), UnityEngine.Random.Range(0.5f, 1));
		mainColor.a = 0;
		float offset = 0;
		BG.material.SetTextureOffset("_MainTex", new Vector2(0, 0));
		
		while(t < currentAnim.duration)
		{
			t += Time.deltaTime;
			if(t < charFadeTime)
			{
				// Alpha follows the same ramps as FadeTitle but is scaled by BGfade, so with 0.3
				// it peaks at 0.3; t = 0.5 with fade 1 gives 0.15.
				mainColor.a = t / charFadeTime * BGfade;
			}

			// The texture scrolls sideways by 0.01 UV per second.
			offset += Time.deltaTime / 100;
			BG.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));

			if(t > currentAnim.duration - charFadeTime)
			{
				mainColor.a = (1 - (t - (currentAnim.duration - charFadeTime)) / charFadeTime) * BGfade;
			}
			
			BG.material.color = mainColor;

			yield return null;
		}
	}

	/// <summary>
	/// outF true ramps volume from 1 to 0 over ffDuration, false from 0 to 1: with ffDuration 1 at
	/// t = 0.25, frac is 0.75 fading out and 0.25 fading in. The parameter is only written while t
	/// is below finalFadeDuration.
	/// </summary>
	public virtual IEnumerator FadeAudio(bool outF, float ffDuration)
	{
		float t = 0;
		while(t < ffDuration)
		{
			t += Time.deltaTime;
			float frac = (ffDuration - t) / ffDuration;
			if(!outF)
				frac = 1 - frac;

			if(t < finalFadeDuration)
				openingTheme.SetParameter("volume", frac, false);
			yield return null;
		}
	}
}
