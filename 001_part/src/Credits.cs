/*
 * Runs the end-of-game credits scene: it records the ending reached and the unlocks, awards
 * trophies and saves, then scrolls the credits text and returns to the main menu. Awake decides
 * whether the object stays active and which button-prompt family to show. Start, a coroutine, does
 * the bookkeeping, calls Save and fills the texts. It then waits on ScrollCredits before stopping
 * the theme and loading MAINMENU. ScrollCredits starts RepeatFadeBG, which launches FadeBG passes
 * over the background card, while Update pulses the ending text every frame; scrollT is shared,
 * advanced by ScrollCredits and read by FadeBG to place the card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using LanleLia.Controller;
using LanleLia.Online.Trophy;
using LanleLia.Save;
using LanleLia.Text;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class Credits : MonoBehaviour
{
	public TextMeshProUGUI Background_hintLabel;

	public TextMeshProUGUI endingText;

	public TextMeshProUGUI creditsText;

	public float okToQuit = 5f;

	/// <summary>
	/// Labels for the ending text, indexed by ending number; index 0 is the debug entry and 1 to 16
	/// are the real endings.
	/// </summary>
	private string[] ending;

	/// <summary>
	/// Counted up in Start from the saved ending flags and never reset, so it relies on Start
	/// running once per instance.
	/// </summary>
	private int completedEndings;

	public RectTransform canvasCredits;

	public MultiplatformInputModule multiplatformInputModule;

	private ControllerManager linkToControllerManager;

	private ValroNexInput linkToValronexInput;

	private TextManager textmanager;

	/// <summary>
	/// Read in Awake: when false the object deactivates itself, so Start and the credits never run.
	/// </summary>
	public static bool showCredits;

	public bool debugCredits;

	private string platformName = "KEYBOARD";

	public int debugTime = -1;

	public int debugEnding = -1;

	public GameObject[] achievementsObj;

	public Renderer BGgfx;

	public Texture2D[] cards;

	public TestConsole testConsoleLayout;

	public StudioEventEmitter creditsTheme;

	/// <summary>
	/// Scroll progress: ScrollCredits advances it and FadeBG uses its negative as the background
	/// card's vertical position.
	/// </summary>
	public float scrollT;

	private float scaleX;

	/// <summary>
	/// Multiplies the scroll length; Start lowers it to 0.88 when the text switches to the special
	/// font.
	/// </summary>
	private float scaleFactor = 1f;

	/// <summary>
	/// Shared by both waiting loops in ScrollCredits; a button press clears it and it is set back
	/// to true between them.
	/// </summary>
	private bool holdCredits = true;

	public virtual void Awake()
	{
		ending = new string[17]
		{
			"DEBUG",
			"A",
			"B",
			"C",
			"D",
			"E",
			"F",
			"G",
			"H",
			"I",
			"J",
			"K",
			"L",
			"M",
			"N",
			"O",
			"P"
		};
		// In editor debug builds the inspector's debugCredits stands in when the static flag is
		// unset.
		if (!showCredits && Debug.isDebugBuild && Application.isEditor)
		{
			showCredits = debugCredits;
		}
		gameObject.SetActive(showCredits);
		if (GameClass.controls == 0)
		{
			platformName = "XBONE";
		}
		else
		{
			platformName = "KEYBOARD";
		}
		// Outside the editor the controls-based choice stands; the testConsoleLayout overrides
		// below apply only in the editor, and an unlisted layout keeps the earlier value.
		if (!Application.isEditor)
		{
			return;
		}
		if (testConsoleLayout == TestConsole.PS4)
		{
			platformName = "PS4";
		}
		else if (testConsoleLayout == TestConsole.WiiU)
		{
			platformName = "WIIU";
		}
		else if (testConsoleLayout == TestConsole.XboxOne)
		{
			platformName = "XBONE";
		}
		else if (testConsoleLayout == TestConsole.Vita)
		{
			platformName = "VITA";
		}
	}

	public virtual void ShowAchievements()
	{
		int unlockedCount = 0;
		// Expects achievementsObj to hold at least 25 entries, one per saved achievement flag,
		// each shown only when its flag is set.
		for (int i = 0; i < 25; i++)
		{
			if (SaveMap.GetBool("achievement" + i))
			{
				unlockedCount++;
				achievementsObj[i].SetActive(value: true);
			}
			else
			{
				achievementsObj[i].SetActive(value: false);
			}
		}
	}

	public virtual IEnumerator Start()
	{
		GameObject lanleLiaManager = GameObject.Find("LanleLiaManager");
		linkToControllerManager = (ControllerManager)lanleLiaManager.GetComponent(typeof(ControllerManager));
		linkToValronexInput = (ValroNexInput)lanleLiaManager.GetComponent(typeof(ValroNexInput));
		TrophyManager trophyManager = (TrophyManager)lanleLiaManager.GetComponent("TrophyManager");
		textmanager = TextManager.GetInstance();
		if (textmanager.needSpecialFont())
		{
			ChangeFont[] componentsInChildren = GetComponentsInChildren<ChangeFont>(includeInactive: true);
			foreach (ChangeFont changeFont in componentsInChildren)
			{
				changeFont.ChangeFontToArial();
			}
			scaleFactor = 0.88f;
		}
		scaleX = BGgfx.transform.localScale.x;
		if (Options.audioIsOff)
		{
			AudioListener.pause = true;
		}
		else
		{
			AudioListener.pause = false;
		}
		if (SelectCar.selectedCar < 0)
		{
			SelectCar.selectedCar = (int)CARS.Citroen2cv;
		}
		// A nonnegative debugTime is honoured only in debug builds, and in other builds the time
		// stays 0. For example, 754 s gives minutes "12" and seconds "34".
		float completionSeconds = 0f;
		if (debugTime < 0)
		{
			completionSeconds = Mathf.Floor(MissionManager.completionTime);
		}
		else if (Debug.isDebugBuild)
		{
			completionSeconds = debugTime;
		}
		string minutes = Mathf.Floor(completionSeconds / 60f).ToString("00");
		string seconds = (completionSeconds % 60f).ToString("00");
		Debug.Log("COMPLETION TIME " + minutes + ":" + seconds);
		int endingIndex = 0;
		if (debugEnding < 0)
		{
			endingIndex = MissionManager.selectedEnding;
		}
		else if (Debug.isDebugBuild)
		{
			endingIndex = debugEnding;
		}
		// The current ending is flagged before counting, so it is included. The count covers
		// ending1 up to ENDINGS_NUM, so debug ending 0 is stored but never counted.
		SaveMap.SetInt("ending" + endingIndex, 1);
		for (int j = 1; j < MissionManager.ENDINGS_NUM + 1; j++)
		{
			if (SaveMap.GetInt("ending" + j, 0) > 0)
			{
				completedEndings++;
			}
		}
		SaveMap.SetInt("completedEndings", completedEndings);
		UnityEngine.Object.FindObjectOfType<ValroNexEpicManager>().SetStat("ENDINGS", completedEndings);
		endingText.text = textmanager.GetText("ENDING_X").Replace("[xxx]", $"{ending[endingIndex]} [{completedEndings}/16]");
		// The selected car is unlocked and remembered unless it is the Police car. Ten or more
		// endings then unlock Police and override LastUsedCar.
		if (SelectCar.selectedCar != (int)CARS.Police)
		{
			SaveMap.SetString(Enum.GetName(typeof(CARS), SelectCar.selectedCar), "unlocked");
			SaveMap.SetInt("LastUsedCar", SelectCar.selectedCar);
		}
		trophyManager.UnlockTrophy(1);
		trophyManager.UnlockTrophy(endingIndex + 1);
		if (completedEndings == MissionManager.ENDINGS_NUM)
		{
			trophyManager.UnlockTrophy(21);
		}
		if (completedEndings >= 10)
		{
			trophyManager.UnlockTrophy(18);
			SaveMap.SetString("Police", "unlocked");
			SaveMap.SetInt("LastUsedCar", (int)CARS.Police);
		}
		// Checks car enum values 0 to 12 by name; a name never saved reads as locked.
		int unlockedCars = 0;
		for (int k = 0; k < 13; k++)
		{
			if (SaveMap.GetString(Enum.GetName(typeof(CARS), k), "locked") == "unlocked")
			{
				unlockedCars++;
			}
		}
		if (unlockedCars == 13)
		{
			trophyManager.UnlockTrophy(19);
		}
		UnityEngine.Object.FindObjectOfType<ValroNexEpicManager>().SetStat("CARS", unlockedCars);
		if (car.notGameAchievement)
		{
			trophyManager.UnlockTrophy(22);
		}
		if (dialogueSystem.silentSageAchievement)
		{
			trophyManager.UnlockTrophy(23);
		}
		// Compares whole minutes, so 899 s (14 min) qualifies and 900 s does not.
		if (Mathf.Floor(completionSeconds / 60f) < 15f)
		{
			Debug.Log("game finished in " + Mathf.Floor(completionSeconds / 60f) + " min");
			trophyManager.UnlockTrophy(24);
		}
		// Runs after all SaveMap writes above, so the new ending, unlocks and counts are stored
		// before the credits play.
		lanleLiaManager.GetComponent<SaveManager>().Save();
		creditsText.text = textmanager.GetCredits();
		int hitchhikers = 0;
		for (int l = 0; l < 6; l++)
		{
			if (SaveMap.GetBool("hitch" + (l + 1), false))
			{
				hitchhikers++;
			}
		}
		ShowAchievements();
		UpdateHint();
		// Blocks until ScrollCredits finishes, including its final button wait, before the theme
		// stops and the menu loads.
		yield return StartCoroutine(ScrollCredits());
		creditsTheme.Stop();
		SceneManager.LoadSceneAsync("MAINMENU");
	}

	public virtual void Update()
	{
		FadeText();
	}

	public virtual void UpdateHint()
	{
		string text = "";
		// Keyboard shows the word Enter, WIIU its Circle sprite, and every other platform its
		// Cross sprite, as a TextMeshPro sprite tag built from platformName.
		text = ((!(platformName == "KEYBOARD")) ? ((!(platformName == "WIIU")) ? ("<sprite name=\"" + platformName + "_Cross\">") : ("<sprite name=\"" + platformName + "_Circle\">")) : "Enter");
		Background_hintLabel.text = textmanager.GetText("ACCELERATE_X_INTERACT").Replace("[xxx]", text);
	}

	public virtual IEnumerator ScrollCredits()
	{
		// Waits for a release rather than a press, so a button already held when the scene opens
		// ends the wait only once it is let go.
		while (holdCredits)
		{
			if (linkToValronexInput.ReleasedAccelerate() || linkToControllerManager.ReleasedPauseButton())
			{
				holdCredits = false;
			}
			yield return null;
		}
		Background_hintLabel.text = textmanager.GetText("Credits");
		StartCoroutine(RepeatFadeBG());
		creditsTheme.Play();
		// FMOD timeline positions are in milliseconds, so playback starts 3 s into the theme.
		creditsTheme.SetTimelinePosition(3000);
		float scrollSpeed = 0.3f;
		float scrollLength = 60f;
		float startY = canvasCredits.anchoredPosition.y;
		// Uses integer division: 150 lines give 50, or 44 with the 0.88 factor, so the panel ends
		// at y 2156. At 0.3 per second, 50 units take about 167 s.
		int lineCount = creditsText.text.Split("\n"[0]).Length;
		scrollLength = (lineCount / 3) * scaleFactor;
		while (scrollT < scrollLength)
		{
			scrollT += Time.deltaTime * scrollSpeed;
			// Holding accelerate once past the first unit adds 5 per second, for 5.3 in all.
			if (linkToValronexInput.PressedAccelerate() && scrollT > 1f)
			{
				scrollT += 5f * Time.deltaTime;
			}
			// scrollT reaches scrollLength only at the end, so the panel lands exactly at
			// scrollLength * 49.
			Vector2 anchoredPosition = canvasCredits.anchoredPosition;
			anchoredPosition.y = Mathf.Lerp(startY, scrollLength * 49f, scrollT / scrollLength);
			canvasCredits.anchoredPosition = anchoredPosition;
			yield return null;
		}
		// After the scroll ends, a fresh press of accelerate or pause is needed to leave.
		holdCredits = true;
		while (holdCredits)
		{
			if (linkToValronexInput.TriggeredAccelerate() || linkToControllerManager.TriggeredPauseButton())
			{
				holdCredits = false;
			}
			yield return null;
		}
	}

	public virtual IEnumerator RepeatFadeBG()
	{
		// The counter starts at 12, so the first fade begins after about 6 s and later ones every
		// 18 s. Each FadeBG lasts 15 s, so the passes do not overlap.
		float fadeBGfrequency = 18f;
		float fadeBGelapsed = 12f;
		while (true)
		{
			fadeBGelapsed += Time.deltaTime;
			if (fadeBGelapsed > fadeBGfrequency)
			{
				fadeBGelapsed = 0f;
				StartCoroutine(FadeBG());
			}
			yield return null;
		}
	}

	public virtual void FadeText()
	{
		// PingPong makes the alpha rise from 0 to 1 and back over a 2 s cycle.
		float alpha = Mathf.PingPong(Time.time, 1f);
		Color color = endingText.color;
		color.a = alpha;
		endingText.color = color;
	}

	public virtual IEnumerator FadeBG()
	{
		float t = 0f;
		float duration = 15f;
		float fadeTime = 2f;
		float maxOpacity = 0.3f;
		int cardIndex = UnityEngine.Random.Range(0, cards.Length);
		Vector3 position = BGgfx.transform.position;
		// The card is placed at -scrollT vertically and at a random x in [-150, 150].
		position.y = -scrollT;
		BGgfx.transform.position = position;
		Vector3 position2 = BGgfx.transform.position;
		position2.x = UnityEngine.Random.Range(-150f, 150f);
		BGgfx.transform.position = position2;
		// Only cards past index 5 may be mirrored, with even odds; otherwise the scale read in
		// Start is restored, undoing any earlier flip.
		if (UnityEngine.Random.value > 0.5f && cardIndex > 5)
		{
			Vector3 localScale = BGgfx.transform.localScale;
			localScale.x = -scaleX;
			BGgfx.transform.localScale = localScale;
		}
		else
		{
			Vector3 localScale = BGgfx.transform.localScale;
			localScale.x = scaleX;
			BGgfx.transform.localScale = localScale;
		}
		BGgfx.material.SetTexture("_DetailAlbedoMap", cards[cardIndex]);
		Color mainColor = new Color(UnityEngine.Random.Range(0.5f, 1f), UnityEngine.Random.Range(0.5f, 1f), UnityEngine.Random.Range(0.5f, 1f));
		mainColor.a = 0f;
		while (t < duration)
		{
			t += Time.deltaTime;
			// Alpha ramps up to 0.3 over the first 2 s, holds, then drops back to 0 over the last
			// 2 s; for example, t = 14 gives (1 - 1/2) * 0.3 = 0.15.
			if (t < fadeTime)
			{
				mainColor.a = t / fadeTime * maxOpacity;
			}
			if (t > duration - fadeTime)
			{
				mainColor.a = (1f - (t - (duration - fadeTime)) / fadeTime) * maxOpacity;
			}
			BGgfx.material.color = mainColor;
			yield return null;
		}
	}
}
