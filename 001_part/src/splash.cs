/*
 * Plays a timed intro of fading screens, then starts loading save data and reacts to the result.
 * Update runs a state machine on m_startStatus, counting seconds in the shared time field and
 * starting fade coroutines at each change of state. A cross-button press or mouse click skips to
 * loading. FadeLast calls the save manager's Load after one fade. LoadingResults reads saveMode
 * and either opens the main menu or shows an error or free-space screen, whose buttons retry,
 * delete or save before returning to loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LanleLia;

[Serializable]
public class splash : MonoBehaviour
{

	/// <summary>
	/// Current screen state, serialized so the inspector sets the starting state; Start always
	/// fades in the disclaimer, whatever the starting state.
	/// </summary>
	[SerializeField]
	public StartStatus m_startStatus;
	/// <summary>
	/// Seconds for each fade in or out, and the delay FadeLast waits before loading; at zero the
	/// fade loops never run, so alphas stay where they were.
	/// </summary>
	[SerializeField]
	public float fade_time;
	[SerializeField]
	public float disclaimer_time;
	[SerializeField]
	public float santalogo_time;
	[SerializeField]
	public float lanlelialogo_time;
	[SerializeField]
	public float unitylogo_time;

	
	[SerializeField]
	public TextMeshProUGUI disclaimerText;


	[SerializeField]
	public GameObject startupObject;

	
	[SerializeField]
	public CanvasGroup disclaimerCanvasGroup;
	[SerializeField]
	public CanvasGroup santaLogoCanvasGroup;
	[SerializeField]
	public CanvasGroup lanleliaLogoCanvasGroup;
	[SerializeField]
	public CanvasGroup unityLogoCanvasGroup;

	[SerializeField]
	public CanvasGroup backgroundCanvasGroup;

	[SerializeField]
	public CanvasGroup loadingCanvasGroup;
	[SerializeField]
	public TextMeshProUGUI loadingText;

	[SerializeField]
	public CanvasGroup pressACanvasGroup;
	[SerializeField]
	public TextMeshProUGUI pressText;
	[SerializeField]
	public TextMeshProUGUI toStartText;

	
	[SerializeField]
	public CanvasGroup loadErrorCanvasGroup;
	[SerializeField]
	public TextMeshProUGUI explanationLoadErrorText;
	[SerializeField]
	public TextMeshProUGUI retryLoadErrorText;
	[SerializeField]
	public TextMeshProUGUI deleteLoadErrorText;

	[SerializeField]
	public CanvasGroup loadStopCanvasGroup;
	[SerializeField]
	public TextMeshProUGUI explanationLoadStopText;
	[SerializeField]
	public TextMeshProUGUI saveLoadStopText;

	[SerializeField]
	public CanvasGroup loadOkCanvasGroup;

	[SerializeField]
	public Image crossLoadErrorImage;
	[SerializeField]
	public Image circleLoadErrorImage;
	[SerializeField]
	public Image crossLoadStopImage;
	
	/// <summary>
	/// Seconds spent in the current timed state, reset to 0 at each change so every screen's
	/// duration counts from when it began.
	/// </summary>
	float time;
	
	LanleLia.Text.TextManager textManager;
	LanleLia.Controller.ControllerManager linkToControllerManager;
	LanleLia.Save.SaveManager linkToSaveManager;

	public virtual void Awake()
	{
	}

	// Use this for initialization
	public virtual void Start()
	{
		
	   	// Both managers must sit on a scene object named exactly "LanleLiaManager", or these
	   	// lookups fail and nothing below runs.
	   	linkToControllerManager = (LanleLia.Controller.ControllerManager) GameObject.Find("LanleLiaManager").GetComponent(typeof(LanleLia.Controller.ControllerManager));
        linkToSaveManager = (LanleLia.Save.SaveManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(LanleLia.Save.SaveManager));

		textManager = LanleLia.Text.TextManager.GetInstance();

		// Runs before the texts are assigned; the true argument also reaches inactive children, so
		// hidden screens get the font as well.
		if (textManager.needSpecialFont()){
			foreach (ChangeFont t in disclaimerCanvasGroup.transform.parent.GetComponentsInChildren<ChangeFont>(true)){
				t.ChangeFontToArial();
			}
			foreach (ChangeFont t in startupObject.GetComponentsInChildren<ChangeFont>(true)){
				t.ChangeFontToArial();
			}
		}

		disclaimerText.text = textManager.GetText("Disclaimer");
		retryLoadErrorText.text = textManager.GetText("LoadRetry");
		deleteLoadErrorText.text = textManager.GetText("LoadDelete");
		saveLoadStopText.text = textManager.GetText("LoadNewSave");
		loadingText.text = textManager.GetText("Loading");
		explanationLoadStopText.text = textManager.GetText("LoadFreeSpace");
		explanationLoadErrorText.text = textManager.GetText("LoadDataCorrupted");
		pressText.text = textManager.GetText("Press");
		toStartText.text = textManager.GetText("ToStart");

		crossLoadErrorImage.sprite =((IconManager) GameObject.Find("LanleLiaManager").GetComponent(typeof(IconManager))).GetIcon("Cross");
		circleLoadErrorImage.sprite =((IconManager) GameObject.Find("LanleLiaManager").GetComponent(typeof(IconManager))).GetIcon("Circle");
		crossLoadStopImage.sprite =((IconManager) GameObject.Find("LanleLiaManager").GetComponent(typeof(IconManager))).GetIcon("Cross");
		
		// Only the disclaimer fades in here; each later screen is started by a state change in
		// Update.
		StartCoroutine (showCanvas (disclaimerCanvasGroup));
	}

	public virtual void Update()
	{
		// A press skips the intro, from any state before loading. The check runs before the switch,
		// so the new loading state applies in this same frame.
		if (m_startStatus < StartStatus.loading){
			if (linkToControllerManager.PressedCrossButton() || Input.GetMouseButtonDown(0)){
				time = 0;
				m_startStatus = StartStatus.loading;
				// Halts any fade already running so it cannot overwrite the alphas forced below;
				// FadeLast is started afterwards, so the stop does not affect it.
				StopAllCoroutines ();
				disclaimerCanvasGroup.alpha = 0;
				santaLogoCanvasGroup.alpha = 0;
				lanleliaLogoCanvasGroup.alpha = 0;
				unityLogoCanvasGroup.alpha = 0;
				loadingCanvasGroup.alpha = 1;
				StartCoroutine(FadeLast());
			}
		}

		switch (m_startStatus) {
			case StartStatus.disclaimer:	
				time += Time.deltaTime;
				// For example, with disclaimer_time 3 at 60 frames per second, time passes 3 about
				// 181 frames in, and the state advances on that frame.
				if (disclaimer_time < time){
					time = 0;
					m_startStatus = StartStatus.logo_santa;
					StartCoroutine (switchCanvas (disclaimerCanvasGroup, santaLogoCanvasGroup));
				}
			break;
			
			case StartStatus.logo_santa:
				time += Time.deltaTime;
				if (santalogo_time < time){
					time = 0;
					m_startStatus = StartStatus.loading;
					// The fade and FadeLast run side by side: the logo fades out during the first
					// fade_time, and FadeLast calls Load just as the loading screen begins to fade
					// in.
					StartCoroutine (switchCanvas (santaLogoCanvasGroup, loadingCanvasGroup));
					StartCoroutine(FadeLast());
				}
			break;
			
			case StartStatus.logo_lanlelia:
				time += Time.deltaTime;
				if (lanlelialogo_time < time){
					time = 0;
					m_startStatus = StartStatus.logo_unity;
					StartCoroutine (switchCanvas (lanleliaLogoCanvasGroup, unityLogoCanvasGroup));
				}
			break;
	
			case StartStatus.logo_unity:
				time += Time.deltaTime;
				if (unitylogo_time < time){
					time = 0;
					m_startStatus = StartStatus.loading;
					StartCoroutine (switchCanvas (unityLogoCanvasGroup, loadingCanvasGroup));
					StartCoroutine(FadeLast());
				}
			break;
			
			case StartStatus.load_error:
				// Cross is tested first, so if both buttons trigger in one frame the data is
				// loaded again, not deleted.
				if(linkToControllerManager.TriggeredCrossButton()){
					// Load is called directly, not through FadeLast, so it starts while the error
					// screen is still fading out.
					linkToSaveManager.Load();
					m_startStatus = StartStatus.loading;
					StartCoroutine (switchCanvas (loadErrorCanvasGroup, loadingCanvasGroup));						
				}else if (linkToControllerManager.TriggeredCircleButton ()){
					linkToSaveManager.Delete();
					m_startStatus = StartStatus.loading;
					StartCoroutine (switchCanvas (loadErrorCanvasGroup, loadingCanvasGroup));						
				}
			break;
			
			case StartStatus.load_stop:
				if(linkToControllerManager.TriggeredCrossButton()){
					linkToSaveManager.Save();
					m_startStatus = StartStatus.loading;
					StartCoroutine (switchCanvas (loadStopCanvasGroup, loadingCanvasGroup));						
				}
			break;

			// Both states wait without input; leaving loading depends on LoadingResults being
			// called.
			case StartStatus.loading:
			break;
			
			case StartStatus.load_ok:
			break;
			
			
		default:
				// Logged once per frame for as long as the state stays unhandled.
				LanleLia.Utility.OnScreenLog.Add("Status not managed");
			break;
			
		}
	}


	public virtual void LoadingResults()
	{
		// Any saveMode without a case leaves the state and screens unchanged.
		switch (linkToSaveManager.saveMode) {
			
			case SaveMode.BAD_TRY:
				// Saves and stays in loading without changing any screen, so the loading screen
				// remains while the save runs.
				linkToSaveManager.Save();
				m_startStatus = StartStatus.loading;
				break;
			case SaveMode.LOAD:
				m_startStatus = StartStatus.load_ok;
				// The fade to the OK screen is started before the main menu scene is requested.
				StartCoroutine (switchCanvas (loadingCanvasGroup, loadOkCanvasGroup));
				SceneManager.LoadScene("MAINMENU");				
				break;
				
			case SaveMode.ERROR:
				m_startStatus = StartStatus.load_error;
				StartCoroutine (switchCanvas (loadingCanvasGroup, loadErrorCanvasGroup));						
				break;
				
			case SaveMode.NOFREE:
				m_startStatus = StartStatus.load_stop;
				StartCoroutine (switchCanvas (loadingCanvasGroup, loadStopCanvasGroup));						
				break;
		}
	}

	/// <summary>
	/// Runs the two fades one after the other, not together, so a full switch takes twice
	/// fade_time; a null group skips its half.
	/// </summary>
	public virtual IEnumerator switchCanvas(CanvasGroup oldOne, CanvasGroup newOne)
	{
		if (oldOne != null){ 
			yield return StartCoroutine(hideCanvas (oldOne));		
		}
		if (newOne != null){ 
			yield return StartCoroutine(showCanvas (newOne));
		}	
	}

	public virtual IEnumerator showCanvas(CanvasGroup newOne)
	{
		// Input is enabled at once, before the screen is visible. Lerp clamps its factor, so alpha
		// ends at exactly 1: with fade_time 0.5 and 0.2-second frames, alpha goes 0.4, 0.8, then
		// 1.
		newOne.interactable = true;
		newOne.blocksRaycasts = true;
		float t = 0;

		while (t < fade_time){			// Fase de mostrar lentament la següent pantalla
		    t = t + Time.deltaTime;
			newOne.alpha = Mathf.Lerp (0, 1, t / fade_time);
			yield return null;
		}
	}

	public virtual IEnumerator hideCanvas(CanvasGroup oldOne)
	{
		// Input is cut before fading starts, so a screen that is fading out takes no clicks.
		oldOne.interactable = false;
		oldOne.blocksRaycasts = false;
		float t = 0;

		while (t < fade_time){
		    t = t + Time.deltaTime;
			oldOne.alpha = Mathf.Lerp (1, 0, t / fade_time);
			yield return null;
		}
	}


	/// <summary>
	/// Waits one fade_time, then fades in, matching the moment a switchCanvas would start showing
	/// its new screen; interactable and blocksRaycasts are left unchanged.
	/// </summary>
	public virtual IEnumerator showCanvasBackground(CanvasGroup newOne)
	{
		float t = 0;
		while (t < fade_time){
		    t = t + Time.deltaTime;
			yield return null;
		}
		t = 0;
		while (t < fade_time){			// Fase de mostrar lentament la següent pantalla
		    t = t + Time.deltaTime;
			newOne.alpha = Mathf.Lerp (0, 1, t / fade_time);
			yield return null;
		}
	}
	
	public virtual IEnumerator FadeLast()
	{
		// WaitForSeconds uses scaled time, so changing Time.timeScale stretches or shortens this
		// delay.
		yield return new WaitForSeconds (fade_time);
		linkToSaveManager.Load ();
	}	

}
