/*
 * Runs a title screen that fades UI canvas groups in and out and then hands control to the save
 * system. Start fills the loading and press-to-start labels with localized text. FadeLast waits
 * one fade_time and then asks SaveManager to load. LoadingResults opens the main menu only when
 * the resulting save mode is LOAD. Every fade coroutine takes its duration from the shared
 * fade_time field.
 */
using System.Collections;
using System.Collections.Generic;


using Rewired;
using LanleLia.Utility;
using LanleLia.Controller;
using LanleLia.Save;
using LanleLia.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;


[System.Serializable]
public class changexboxuser : MonoBehaviour {
    public ChangeUserStatus m_startStatus;
    public float fade_time;
    //menu
    public CanvasGroup backgroundCanvasGroup;
    public CanvasGroup loadingCanvasGroup;
    private TextManager textManager;
    public TextMeshProUGUI loadingText;
    public CanvasGroup pressACanvasGroup;
    public TextMeshProUGUI pressText;
    public TextMeshProUGUI toStartText;

    /// <summary>
    /// Not read or written anywhere in this class.
    /// </summary>
    private float time;

    //reference
    private ControllerManager linkToControllerManager;
    private SaveManager linkToSaveManager;

    // Use this for initialization
    public virtual void  Start (){
		// Both managers are looked up on the object named "LanleLiaManager"; if that object is
		// missing from the scene, Find returns null and this line throws.
		linkToControllerManager = (ControllerManager) GameObject.Find("LanleLiaManager").GetComponent(typeof(ControllerManager));
		linkToSaveManager = (SaveManager) GameObject.Find("LanleLiaManager").GetComponent(typeof(SaveManager));
        textManager = LanleLia.Text.TextManager.GetInstance();
        loadingText.text = textManager.GetText("Loading");
        pressText.text = textManager.GetText("Press");
        toStartText.text = textManager.GetText("ToStart");

    }
	
	// Update is called once per frame
	public virtual void  Update (){
    }

    //Loading
    public virtual void  LoadingResults (){
        OnScreenLog.Add("Loading results: mode -> " + linkToSaveManager.saveMode);
        // Only save mode LOAD opens the main menu; every other mode just logs and the title screen
        // stays up.
        switch (linkToSaveManager.saveMode)
        {
            case SaveMode.LOAD:
                Application.LoadLevel("MAINMENU");
                break;
            default:
                OnScreenLog.Add("Errore di salvataggio");
                break;
        }
    }

    /// <summary>
    /// Each nested coroutine is awaited, so the hide finishes before the show begins and a full
    /// switch lasts about twice fade_time. Either argument may be null to fade in one direction
    /// only.
    /// </summary>
    public virtual IEnumerator switchCanvas(CanvasGroup oldOne, CanvasGroup newOne)
    {
        if (oldOne != null)
        {
            yield return StartCoroutine(hideCanvas(oldOne));
        }
        if (newOne != null)
        {
            yield return StartCoroutine(showCanvas(newOne));
        }
    }

    public virtual IEnumerator showCanvas(CanvasGroup newOne)
    {
        // Input is enabled before the fade starts, so the group can be clicked while it is still
        // mostly transparent.
        newOne.interactable = true;
        newOne.blocksRaycasts = true;
        float t = 0.0f;
        // If fade_time is zero or less, the loop never runs and alpha keeps its previous value.
        // With fade_time 0.5 at 60 fps, t passes 0.5 after about 30 frames, and Lerp clamps
        // t/fade_time to 1, so an overshoot still gives alpha 1.
        while (t < fade_time)
        {
            t += Time.deltaTime;

            newOne.alpha = Mathf.Lerp(0.0f, 1.0f, t / fade_time);
            yield return null;
        }
    }

    public virtual IEnumerator hideCanvas(CanvasGroup oldOne)
    {
        // Input is disabled at once, so the group stops receiving clicks as soon as it begins to
        // fade.
        oldOne.interactable = false;
        oldOne.blocksRaycasts = false;
        float t = 0.0f;
        while (t < fade_time)
        {
            t += Time.deltaTime;

            oldOne.alpha = Mathf.Lerp(1.0f, 0.0f, t / fade_time);
            yield return null;
        }
    }

    public virtual IEnumerator showCanvasBackground(CanvasGroup newOne)
    {
        // This first loop only waits one fade_time without touching alpha, so the background
        // appears after a delay equal to one fade. Unlike showCanvas, this method never changes
        // interactable or blocksRaycasts.
        float t = 0.0f;
        while (t < fade_time)
        {
            t += Time.deltaTime;
            yield return null;
        }
        t = 0.0f;
        while (t < fade_time)
        {
            t += Time.deltaTime;
            newOne.alpha = Mathf.Lerp(0.0f, 1.0f, t / fade_time);
            yield return null;
        }
        
    }

    public virtual IEnumerator FadeLast()
    {
        // Loading starts only after one fade_time, which gives a running fade time to finish
        // first.
        yield return new WaitForSeconds(fade_time);
        linkToSaveManager.Load();
    }
}
