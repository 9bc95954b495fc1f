/*
 * Runs a two-sided in-car conversation. The left balloons type out the response picked from up to
 * three option slots, the right balloons type a follow-up comment, and older lines scroll into
 * higher history rows. Initialize waits, then UpdateOptions fills the slots from linecodeManager
 * and clears selecting, which makes Update restart the AutoSelect countdown. When the countdown
 * runs out, ProcessSelection either starts UpdateBothConversations or, for a plain silence,
 * refills the options directly. UpdateBothConversations prints both sides, pauses on topic enders
 * or map events, then calls UpdateOptions again to close the loop. The parts share the queued
 * linecodes, the printing flag, the highlighted slot and silenceIndex, and coroutines are started
 * and stopped by name so they can be restarted.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FMODUnity;
using System.Text;
using System.Collections;

[System.Serializable]
public class dialogueSystem : MonoBehaviour
{
	public bool dialogueDebug;
	public LinecodeManager		linecodeManager;
	public ExpressionsManager	expressionsManager;
	public MissionManager		missionManager;
	public DialogueOption		optionTOP;
	public DialogueOption		optionDEF;
	public DialogueOption		optionBOT;
	public RectTransform 		selectionGFX;
	public TextMeshProUGUI[]	dialogueLeft;
	public Image[]				dialogueLeftBG;
	public TextMeshProUGUI[]	dialogueRight;
	public Image[]				dialogueRightBG;
	public TextMeshProUGUI[]	dialogueOptions;
	public Image[]				dialogueOptionsBG;
	public StringBuilder		leftStringBuilder;
	public StringBuilder		rightStringBuilder;
	public float				maxTimeToSelect;
	public float				minTimeToSelect;
	/// <summary>
	/// Update recomputes this every frame, so any inspector value is overwritten. AutoSelect reads
	/// it on each frame of its countdown, so a change takes effect mid-countdown.
	/// </summary>
	public float				timeToSelect;
	GameObject					selectedObjet;
	/// <summary>
	/// Start copies the inspector value into minTypeDelay as the base. From then on Update
	/// overwrites this every frame from that base and the text speed, and the typing loops read it
	/// before each letter.
	/// </summary>
	public float 				typeDelay;
	float minTypeDelay =        0.01f;
	/// <summary>
	/// UpdateOptions sets this false once the slots are filled. Update then flips it back and
	/// restarts AutoSelect, so each fill gives exactly one countdown.
	/// </summary>
	bool                        selecting = true;
	public bool                 usePreferredTopic = true;

	/// <summary>
	/// Number of consecutive silence picks after which ProcessSelection drops the last comment's
	/// topic and forces a new exchange; with 3, the third silence in a row triggers it.
	/// </summary>
	public int                  maxSilencesBeforeTopicChange = 3;
	int						    currentSilencesNum = 0;
	/// <summary>
	/// Last right-side linecode that was not a silence; ProcessSelection turns off its topic when
	/// the silence limit is reached.
	/// </summary>
	string                      sLastCommentLineCode = "";
	string                      sLastLineCodePrinted = "";
	string                      sPreferredTopic = "";

	bool  canSkipCutscene    = false;
	public car carReference;

	/// <summary>
	/// Static and starts true. SelectionChange sets it false on any move of the highlight, and
	/// nothing here sets it back.
	/// </summary>
	public static bool silentSageAchievement = true;
	/// <summary>
	/// Slot index: 0 is optionBOT, 1 is optionDEF and 2 is optionTOP, the same order silenceIndex
	/// uses.
	/// </summary>
	int  currentSelectedOption = 1;

	/// <summary>
	/// Static size flag read every frame by Update (0 gives font size 11, any other value gives 18)
	/// and by the typing loops, which break long lines only when it is 1.
	/// </summary>
	public static int bigText;
	int textSpeed;
	float GFXstartWidth;
	float GFXendWidth;

	/// <summary>
	/// True while UpdateBothConversations prints and pauses; AutoSelect waits on it, and
	/// TrySetCurrentScene does nothing to the scene while it is set.
	/// </summary>
	bool bConversationUpdateSemaphore = false;
	/// <summary>
	/// Passed to linecodeManager when asking for comments and responses. TrySetCurrentScene sets it
	/// to "silence" and Reset empties it.
	/// </summary>
	string sLimitConversationToTopic = "";

	/// <summary>
	/// Once this is false, AutoSelect, gfxResize and UpdateBothConversations return at once; only
	/// SetDialogSystemVisible sets it back.
	/// </summary>
	bool bDialogSystemVisible = true;

	//Linecode processing Semaphore
	string  sLeftSideLineCode =  "";
	/// <summary>
	/// Holds the linecodes UpdateBothConversations prints on the left and right; a null or empty
	/// right side makes it fetch a fresh comment instead.
	/// </summary>
	string  sRightSideLineCode = "";

	/// <summary>
	/// When true, UpdateBothConversations ends without refilling the options. TrySetCurrentScene
	/// sets it and ProcessSelection clears it.
	/// </summary>
	bool		bSkipOptions;

	/// <summary>
	/// Makes TrySetCurrentScene a two-step call: the first successful call queues the silence
	/// transition, and the next one switches the scene and resets this flag.
	/// </summary>
	bool		bPrintedSilenceTransition = false;

	LanleLia.Controller.ControllerManager	linkToControllerManager;
	ValroNexInput								linkToValronexInput;

	/// <summary>
	/// One flag per slot, indexed like currentSelectedOption, marking slots that hold a silence.
	/// Update triples the selection time when the highlighted slot is a silence, and all three true
	/// hides the system.
	/// </summary>
	bool[] silenceIndex;

	public float changedTopicMinDelay = 2;
	public float changedTopicMaxDelay = 4;
	[HideInInspector] public bool cutscene = false;
	[HideInInspector] public bool endGame = false;

	[HideInInspector] public bool tutorial = false;
	public int 	tutorialDialogueDelay = 0;

	public Color selectionGFXNightColor;
	public Color optionGFXNightColor;
	public Light portraitsLight;
	public Color portraitsLightNightColor;

	bool firstTime;

	public StudioEventEmitter changeDialogueSound;
	public StudioEventEmitter typePlayerSound;
	public StudioEventEmitter typeNPCSound;

	bool changinOption = false;
	/// <summary>
	/// Countdown time shared by AutoSelect and SelectionChange, so moving the highlight resets it
	/// to 0 and restarts the countdown.
	/// </summary>
	float selectionT = 0f;

	public string driverName         = "";
	public string passengerName      = "";

	/// <summary>
	/// Like typeDelay, Update rebuilds this every frame from minDialogueDelay, so zeroing it
	/// elsewhere lasts only until the next frame.
	/// </summary>
	[HideInInspector] public float dialogueDelay = 0.6f;
	float minDialogueDelay = 0.6f;
	/// <summary>
	/// Copied from sLastLineCodePrinted by SetLastLineBeforeStop. UpdateBothConversations turns off
	/// its topic before waiting on a hitchhiker, hospital or bank stop.
	/// </summary>
	public string sLastLineBeforeStop;
	/// <summary>
	/// When true, the next left line is followed by the topic-change pause. UpdateBothConversations
	/// sets it for tobacco and clears it as the pause begins.
	/// </summary>
	public bool forcePauseDialogue;

	/// <summary>
	/// The topic-change waits run only while this is true. Setting it false, as TrySetCurrentScene
	/// does, ends a running wait early, and each wait sets it back to true.
	/// </summary>
	public bool pauseDialogue        = true;
	public float                    elapsedTime = 0f;

	/// <summary>
	/// Allocates the line builders and silence flags, caches the input components, starts
	/// Initialize, and captures the inspector delays as the bases Update scales.
	/// </summary>
	public virtual void Start()
	{
		leftStringBuilder   = new StringBuilder(50);
		rightStringBuilder  = new StringBuilder(50);

		silenceIndex                  = new bool[3];
		firstTime                     = true;

		// Both lookups need an object named LanleLiaManager that carries both components. Otherwise
		// GetComponent is called on null and throws.
		linkToControllerManager = (LanleLia.Controller.ControllerManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(LanleLia.Controller.ControllerManager));
		linkToValronexInput          = (ValroNexInput)GameObject.Find("LanleLiaManager").GetComponent(typeof(ValroNexInput));
		StartCoroutine(Initialize());
		//It's just to give it some time.
		StartCoroutine(expressionsManager.AnimateCutscene(false));

		bigText=GameClass.textSize;

		// Update derives typeDelay and dialogueDelay from these bases each frame; the cutscene
		// branch later overwrites minDialogueDelay with 0.8.
		minTypeDelay=typeDelay;
		minDialogueDelay = dialogueDelay;

		if (LanleLia.Text.TextManager.GetInstance().needSpecialFont()){
			// Passing true includes inactive children, so fonts under hidden option containers are
			// switched too.
			foreach(ChangeFont changeFont in this.optionTOP.transform.parent.parent.gameObject.GetComponentsInChildren<ChangeFont>(true)){
				changeFont.ChangeFontToArial();
			}
		}
	}

	/// <summary>
	/// Resets the options, balloons and selection bar, applies the night colours, waits a start
	/// delay, then fills the first options unless a cutscene is running.
	/// </summary>
	public virtual IEnumerator Initialize()
	{
		ClearOptions();
		HideAll();
		ForceClearConversation(dialogueLeft);
		ForceClearConversation(dialogueRight);

		//Safeguard.
		GFXstartWidth = 200;
		GFXendWidth = 10;
		float selX = 0f;
		selectionGFX.sizeDelta = new Vector2(selX,selectionGFX.sizeDelta.y);

		currentSelectedOption = 1;
		// The default highlight is the middle slot; the tutorial below moves it to the top slot.
		selectedObjet = optionDEF.gameObject;

		if (PaletteManager.isNightTime)
		{
			selectionGFX.GetComponent<Image>().color = selectionGFXNightColor;
			portraitsLight.color = portraitsLightNightColor;

			optionTOP.GetComponent<Image>().color = optionGFXNightColor;
			optionDEF.GetComponent<Image>().color = optionGFXNightColor;
			optionBOT.GetComponent<Image>().color = optionGFXNightColor;

		}

		// The integer overload of Random.Range excludes its maximum, so this waits 5 to 9 whole
		// seconds.
		int selTopicDelay = Random.Range(5,10);
		//Tutorial gets a hard coded amount of delay
		if(tutorial)
		{
			selTopicDelay = tutorialDialogueDelay;
			selectedObjet = optionTOP.gameObject;
			currentSelectedOption = 2;
			HidePassenger();
		}

		if (MissionManager.challenge == (int)CHALLENGES.C8_BigRace)
		{
			// This is checked after the tutorial case, so the big race challenge waits 15 seconds
			// even in the tutorial.
			selTopicDelay = 15;
		}

		yield return new WaitForSeconds(selTopicDelay);

		if (!cutscene)
		{
			UpdateOptions();
		}		
	}

	/// <summary>
	/// Lifts the topic restriction, such as the "silence" one set by TrySetCurrentScene, and fills
	/// fresh options. This starts a new countdown or auto-picks a single response.
	/// </summary>
	public virtual void Reset()
	{
		sLimitConversationToTopic = "";
		ClearOptions();
		UpdateOptions();
	}

	public virtual bool IsStillPrinting()
	{
		return bConversationUpdateSemaphore;
	}

	public virtual void ForceClearConversation(TextMeshProUGUI[] dialogue)
	{
		for (int i = 0; i < dialogue.Length; i++)
		{
			dialogue[i].text = "";
		}
	}

	public virtual void SetBaloonSize(TextMeshProUGUI[] balloonTexts, int fSize)
	{
		for (int i = 0; i < balloonTexts.Length; i++)
		{
			balloonTexts[i].fontSize = fSize;
		}
	}

	// Update is called once per frame
	public virtual void Update()
	{
		//===CHANGE TEXT SIZE===
		if(bigText == 0)
		{
			// Font sizes are reapplied every frame, so a change to the static bigText shows at
			// once on all balloons and options.
			SetBaloonSize(dialogueLeft,11);
			SetBaloonSize(dialogueRight,11);
			SetBaloonSize(dialogueOptions,11);
		}
		else
		{
			SetBaloonSize(dialogueLeft,18);
			SetBaloonSize(dialogueRight,18);
			SetBaloonSize(dialogueOptions,18);
		}

		textSpeed = GameClass.textSpeed;


		// textSpeed is an int, so textSpeed/5 is integer division. With minTypeDelay 0.01, speeds
		// 0 to 4 give 0.02, speeds 5 to 9 give 0.01, and 10 gives 0.
		typeDelay = minTypeDelay * (2 - textSpeed/5);
		dialogueDelay = minDialogueDelay * (2 - textSpeed/5);


		SelectionChange();

			// A false selecting flag means UpdateOptions has just filled the slots; stopping by
			// name first keeps only one countdown running. The time is then min + (max - min) *
			// currentSpeed / topSpeed. With min 3, max 6 and half top speed, that is 4.5 seconds.
			// It is tripled to 13.5 on a silence slot, multiplied by 1.5 in the tutorial, and
			// fixed at 2 in debug or 3 in cutscenes.
			if (!selecting){
				selecting = true;
				StopCoroutine("AutoSelect");
				StartCoroutine("AutoSelect");
			}
		//When we're moving faster we have less time to read/select options, when we're slower more time
		timeToSelect = (minTimeToSelect + (maxTimeToSelect - minTimeToSelect) * carReference.currentSpeed / carReference.topSpeed);

		//HACK: If we have the option to stop add more time before auto-selecting
		if (currentSelectedOption >= 0)
			if (silenceIndex[currentSelectedOption])
				timeToSelect *= 3;


		//Add extra time for tutorial
		if (tutorial)
			timeToSelect *= 1.5f;

		//Don't wait long in debug mode
		if (dialogueDebug)
			timeToSelect = 2;

		//Faster dialogues during cutscenes
		if (cutscene)
		{
			// This writes the base itself, so after any cutscene frame the dialogue delay stays
			// based on 0.8 seconds.
			minDialogueDelay = 0.8f;
			dialogueDelay = minDialogueDelay * (2 - textSpeed/5);

			timeToSelect = 3;
			// Pressing accelerate ends the current countdown at once and arms the held-accelerate
			// speed-up below.
			if (this.linkToValronexInput.TriggeredAccelerate() && Time.timeScale > 0)
			{
				timeToSelect = 0;
				canSkipCutscene = true;
			}


			// While accelerate is held, lines follow with no gap and letters at half the base
			// delay. Update rebuilds both values next frame, so the effect lasts only while the
			// button is held.
			if(canSkipCutscene && linkToValronexInput.PressedAccelerate() && Time.timeScale > 0)
			{
				dialogueDelay = 0f;
				typeDelay =  minTypeDelay * (0.5f);
			}
		}

		gfxResize(dialogueLeft, dialogueLeftBG);
		gfxResize(dialogueRight, dialogueRightBG);
		gfxResize(dialogueOptions, dialogueOptionsBG);
	}


	/// <summary>
	/// Moves the highlight one slot per press. changinOption stays true while the axis is held, so
	/// only the first frame of a press counts, and the sign of the axis gives the direction.
	/// </summary>
	public virtual void SelectionChange()
	{
		float sel = linkToValronexInput.GetSelection();

		if (sel != 0)
		{
			if (!changinOption)
			{
				currentSelectedOption += (int)Mathf.Sign(sel);
				changinOption = true;
				// This also restarts the AutoSelect countdown, since AutoSelect reads this field.
				selectionT = 0f;

				silentSageAchievement = false;
			}
		}
		else
		{
			changinOption = false;
		}

		if (changinOption)
		{
			GameObject oldOption = selectedObjet;

			// Wraps around: positive input from TOP (2) goes to BOT (0), and negative input from
			// BOT goes to TOP.
			if (currentSelectedOption > 2)
			{
				currentSelectedOption = 0;
			}
			else
			if (currentSelectedOption < 0)
			{
				currentSelectedOption = 2;
			}

			if (currentSelectedOption == 0)
			{
				selectedObjet = optionBOT.gameObject;
			}
			else
			if (currentSelectedOption == 1)
			{
				selectedObjet = optionDEF.gameObject;
			}
			else
			if (currentSelectedOption == 2)
			{
				selectedObjet = optionTOP.gameObject;
			}


			// The sound plays once per actual change of slot; while the input is held, the slot
			// stays the same and this test fails.
			if (oldOption != selectedObjet)
			{
				//don't sound when we have just one option (we lost the other text objects in the previous iteration)
				if (optionDEF.textObject.enabled || optionTOP.textObject.enabled || optionBOT.textObject.enabled)
					changeDialogueSound.Play();
			}
		}
	}


	/// <summary>
	/// Matches each background to its text by index, so bgObj needs at least as many entries as
	/// textObj. This toggles Image.enabled, which is separate from the game-object activation done
	/// by SetDialogBalloonsVisible.
	/// </summary>
	public virtual void gfxResize(TextMeshProUGUI[] textObj, Image[] bgObj)
	{
		//We stop resizing once we're not visible
		if (!bDialogSystemVisible)
		{
			return;
		}

		for (int i = 0; i < textObj.Length; i++)
		{
			if (textObj[i].text.Length == 0)
			{
				bgObj[i].enabled = false;
			}
			else
			{
				bgObj[i].enabled = true;
			}
		}
	}


	/// <summary>
	/// Mirrors the layout for cutscenes and flips the selection bar. Its negative widths make
	/// AutoSelect shrink it from -40 to -190 instead of from 200 to 10.
	/// </summary>
	public virtual void doGFXCutscene()
	{
		gfxCutscene(dialogueLeft, dialogueLeftBG, true);
		gfxCutscene(dialogueRight, dialogueRightBG, false);
		gfxCutscene(dialogueOptions, dialogueOptionsBG, true);
		selectionGFX.localScale = new Vector3(-selectionGFX.localScale.x,selectionGFX.localScale.y,selectionGFX.localScale.z);
		selectionGFX.anchorMin  = new Vector2(-0.9f,selectionGFX.anchorMin.y);
		GFXstartWidth = -40;
		GFXendWidth = -190;

		//It's just to give it some time.
		StartCoroutine(expressionsManager.AnimateCutscene(true));
	}

	/// <summary>
	/// Negates the x scale of each text and background, so a second call flips them back; the
	/// anchors are set to fixed values and are not restored.
	/// </summary>
	public virtual void gfxCutscene(TextMeshProUGUI[] textObj, Image[] bgObj, bool isLeft)
	{
		for (int i = 0; i < textObj.Length; i++)
		{
			textObj[i].rectTransform.localScale = new Vector3(-textObj[i].rectTransform.localScale.x,textObj[i].rectTransform.localScale.y,textObj[i].rectTransform.localScale.z);
			bgObj[i].rectTransform.localScale   = new Vector3(-bgObj[i].rectTransform.localScale.x,bgObj[i].rectTransform.localScale.y,bgObj[i].rectTransform.localScale.z);

			if (isLeft)
			{
				bgObj[i].rectTransform.anchorMin    = new Vector2(-1,bgObj[i].rectTransform.anchorMin.y);
			}
			else
			{
				bgObj[i].rectTransform.anchorMin    = new Vector2(6,bgObj[i].rectTransform.anchorMin.y);
			}
		}
	}




	/// <summary>
	/// Routes a scene change through a silence transition. It stops the countdown, zeroes the
	/// topic-change delays and ends any running pause. While a line is still printing it returns
	/// false without touching the scene, so the caller has to try again.
	/// </summary>
	public virtual bool TrySetCurrentScene(string sScene)
	{
		StopCoroutine("AutoSelect");

		changedTopicMinDelay = 0f;
		changedTopicMaxDelay = 0f;
		// Update rebuilds dialogueDelay every frame, so this zero holds only for the current
		// frame; the two topic delays stay zero.
		dialogueDelay        = 0f;
		pauseDialogue        = false;

		if (!IsStillPrinting())
		{
			if (!bPrintedSilenceTransition)
			{
				// On the first call, topics are limited to "silence" and each character's
				// silence-setting linecode is queued on its side. bSkipOptions makes the
				// transition end without new choices.
				sLimitConversationToTopic = "silence";
				string sDriverLineCode = linecodeManager.GetLinecodeThatSetsTopicByCharacter(driverName, "silence");
				string sPassengerLineCode = linecodeManager.GetLinecodeThatSetsTopicByCharacter(passengerName, "silence");

				StopCoroutine("UpdateBothConversations");

				sLeftSideLineCode = sDriverLineCode;
				sRightSideLineCode = sPassengerLineCode;

				bSkipOptions = true;
				bPrintedSilenceTransition = true;
				return false;
			}
			else
			{
				// On the second call, the flag is cleared so the next scene change goes through
				// the transition again, and then the scene is switched.
				bPrintedSilenceTransition = false;
				linecodeManager.SetCurrentScene(sScene);

				return true;
			}
		}
		return false;
	}


	//Updating both the dialog and the randomizer
	public virtual IEnumerator AutoSelect()
	{
		// Runs one countdown over the current options and then applies the highlighted one; it
		// returns at once while the system is hidden.
		if (!bDialogSystemVisible)
			yield break;

		// The bar is set to full width before the wait, so it stays full while a line is still
		// being typed.
		selectionGFX.sizeDelta = new Vector2(GFXstartWidth,selectionGFX.sizeDelta.y);

		//wait for the conversation to be finished, just in case

		while (IsStillPrinting())
		{
			yield return null;
		}

		selectionT = 0f;
		// The bar shrinks linearly: with widths 200 to 10 and a 4-second countdown, it is 105 wide
		// at 2 seconds. SelectionChange and Update can change selectionT and timeToSelect between
		// frames.
		while( selectionT < timeToSelect)
		{
			//We do this to match selectionGFX sizeDelta.x and make it work with OptionMenu's selection highlight logic
			selectionGFX.sizeDelta = new Vector2(Mathf.Lerp(GFXstartWidth, GFXendWidth, selectionT / timeToSelect), selectionGFX.sizeDelta.y);

			// On each frame, only the option whose container is the highlighted object is shown,
			// and the others are hidden.
			foreach (TextMeshProUGUI dialogOptionText in dialogueOptions)
			{
				/* remember, in here "transform" refers to the container which actually has the DialogueOption behaviour and not the text itself */

				if (dialogOptionText.transform.parent.gameObject == selectedObjet)
				{
					dialogOptionText.transform.parent.GetComponent<DialogueOption>().Show();
				}
				else
				{
					dialogOptionText.transform.parent.GetComponent<DialogueOption>().Hide();
				}
			}

			yield return null;
			selectionT += Time.deltaTime;
		}

		//We do this to match selectionGFX sizeDelta.x and make it work with OptionMenu's selection highlight logic
		selectionGFX.sizeDelta = new Vector2(GFXendWidth,selectionGFX.sizeDelta.y);

		// Falls back to the middle slot if nothing is highlighted; Unity's bool test on
		// selectedObjet also fails for a destroyed object.
		DialogueOption selectedCell = optionDEF;

		if (selectedObjet)
		{
			selectedCell = selectedObjet.GetComponent<DialogueOption> ();
			selectedCell.stopType = true;
		}

		string sCurrentLine = selectedCell.GetLine();

		if (MissionManager.debugDialogue)
		{
			Debug.Log("Picked Response: " + sCurrentLine);
		}

		string sParsedLinecode = selectedCell.GetLinecode();
		ProcessSelection(sParsedLinecode);
	}


	/// <summary>
	/// Applies a picked response. It counts consecutive silences, resets the highlight and informs
	/// linecodeManager. It then starts a new exchange or refills the options, and finally acts on
	/// and clears the music flags in TopicManager.m_recentTopics.
	/// </summary>
	public virtual void ProcessSelection(string sLineCode)
	{
		bool isCurLinecodeSilence = linecodeManager.IsLinecodeSilence(sLineCode);

		bool bClearTopic = false;

		if (isCurLinecodeSilence)
		{
			currentSilencesNum += 1;

			// With a limit of 3, three silence picks in a row reach 3 here, reset the count and
			// drop the last comment's topic; any non-silence pick in between resets the count to
			// 0.
			if (maxSilencesBeforeTopicChange <= currentSilencesNum)
			{
				currentSilencesNum = 0;
				linecodeManager.TurnOffTopicFor(sLastCommentLineCode);
				sLastCommentLineCode = "";

				bClearTopic = true;
			}
		}
		else
		{
			currentSilencesNum = 0;
		}

		// Every pick puts the highlight back on the middle slot for the next round.
		selectedObjet = optionDEF.gameObject;
		currentSelectedOption = 1;

		linecodeManager.ResponsePicked(sLineCode);
		HideAll();


		if (!isCurLinecodeSilence || bClearTopic)
		{
			// Restarting by name drops any exchange in progress, and setting the right side to
			// null makes a fresh comment follow the picked line. The coroutine runs synchronously
			// up to its first yield, so its checks of m_recentTopics see the topics before the
			// Clear below.
			StopCoroutine("UpdateBothConversations");

			sLeftSideLineCode  = sLineCode;
			sRightSideLineCode = null;
			bSkipOptions       = false;
			StartCoroutine("UpdateBothConversations");
		}
		else
		{
			// A silence below the limit prints nothing and goes straight to a new set of options.
			UpdateOptions();
		}


		// MUSICOFF takes precedence when both flags are present.
		if (TopicManager.m_recentTopics.Contains("MUSICOFF"))
		{
			missionManager.StopMusic();
		}
		else
		if (TopicManager.m_recentTopics.Contains("MUSICSWITCH"))
		{
			missionManager.StartCoroutine("ChangeMusic", false);
		}

		// Cleared here so the same flags are not acted on again at the next pick.
		TopicManager.m_recentTopics.Clear();
	}

	public virtual void SetLastLineBeforeStop()
	{
		sLastLineBeforeStop = sLastLineCodePrinted;
	}

	/// <summary>
	/// Prints one exchange: the left line, an optional pause, then the right comment, another
	/// optional pause, and finally new options unless bSkipOptions is set.
	/// bConversationUpdateSemaphore stays set through the printing and pauses.
	/// </summary>
	public virtual IEnumerator UpdateBothConversations()
	{
		if (!bDialogSystemVisible)
		{
			yield break;
		}
		SetDialogBalloonsVisible(true, false);
		bConversationUpdateSemaphore = true;

		// The selection bar stays hidden until UpdateOptions enables it again.
		selectionGFX.GetComponent<UnityEngine.UI.Image>().enabled = false;

		string sNewLeftLine = linecodeManager.GetLineByLinecode(sLeftSideLineCode);	//We do this no matter what, for safety

		// Only non-silence lines count as the last printed line. A non-throwaway line whose
		// conversation ender differs from sPreferredTopic turns off the old preferred topic, if
		// there is one, and makes the ender the new preferred topic.
		if (!linecodeManager.IsLinecodeSilence(sLeftSideLineCode))
		{
			sLastLineCodePrinted = sLeftSideLineCode;

			//Check for topic switch
			if (usePreferredTopic)
			{
				if (!linecodeManager.IsLinecodeThrowaway(sLeftSideLineCode))
				{
					string sConvEnder = linecodeManager.GetConversationEnderFor(sLeftSideLineCode);

					if (sConvEnder != null && sConvEnder != "" && !sConvEnder.Equals(sPreferredTopic))
					{
						if (sPreferredTopic != "")
						{
							linecodeManager.TurnOffTopic(sPreferredTopic);
						}
						sPreferredTopic = sConvEnder;
					}
				}
			}
		}
		else
		{
			// For a silence, each of HITCH1GO to HITCH6GO found in the recent topics sets the
			// matching likeCar and likeCarEnd topics.
			for (int i = 1; i < 7; i++)
			{
				if(TopicManager.m_recentTopics.Contains("HITCH" + i + "GO"))
				{
					linecodeManager.m_gTopicManager.SetTopicTo("likeCar" + i, true);
					linecodeManager.m_gTopicManager.SetTopicTo("likeCar" + i+"End", true);
				}
			}
		}

		//update expressions
		string portraitExpression = linecodeManager.GetExpressionByLinecode(sLeftSideLineCode);

		if (portraitExpression == null)
			expressionsManager.ChangeExpression(false);
		else
			expressionsManager.ChangeExpression(portraitExpression, false);

		// Both arrays are indexed up to the larger length, so each array needs that many entries.
		int maxArrayLength = Mathf.Max(dialogueLeft.Length, dialogueRight.Length);
		// Row 0 is the newest. Each pass copies row j-1 into row j on both sides, moving the
		// history up one row, and only row 0 is cleared and retyped.
		int j = maxArrayLength - 1;                                                //we print out retained lines from bottom/latest up

		bool newLine = false;
		int lettersCount = 0;


		float changedTopicDelay = 0f;

		while (j > -1)
		{
			if (j == 0)
			{
				dialogueRight[j].SetText("",true);
				dialogueRight[j].ForceMeshUpdate(false, false);
				dialogueLeft[j].SetText("",true);
				dialogueLeft[j].ForceMeshUpdate(false, false);
				leftStringBuilder.Remove(0, leftStringBuilder.Length);
				rightStringBuilder.Remove(0, rightStringBuilder.Length);

				gfxResize(dialogueLeft, dialogueLeftBG);
				gfxResize(dialogueRight, dialogueRightBG);

				newLine = false;
				lettersCount = 0;
				foreach (char letter in sNewLeftLine.ToCharArray())
				{
					// Line breaking applies only when bigText is 1. Past half the line and past
					// the 10th letter, the next space becomes a newline and the count restarts.
					// For a 30-character line, the first space after letter 15 breaks it, and the
					// shorter rest does not break again unless the punctuation case below raises
					// the count.
					lettersCount++;
					//Text Spilling Alert System 1.0 TM
					//Adding a line break when the text is over half way, provided that the letter is 'space'
					if (lettersCount > sNewLeftLine.Length * 1f / 2f && lettersCount > 10 && bigText == 1)
					{
						if (letter == ' ')
						{
							leftStringBuilder.Append("\n");
							lettersCount = 0;
							newLine = true;
						}
						else
						{
							leftStringBuilder.Append(letter);
						}
					}
					else
					{
						// If the first character after a break is ?, ! or :, the newline is
						// swapped for a space, so the mark stays at the end of the first line.
						if (newLine && lettersCount == 1)
						{
							if (letter == '?' || letter == '!' || letter == ':')
							{
								leftStringBuilder.Remove(leftStringBuilder.Length - 1, 1);
								leftStringBuilder.Append(" " + letter);
								// The count jumps to 50, so in a line shorter than 100 characters
								// the half-way test passes again and the next space breaks once
								// more.
								lettersCount = 50;	//HACK
							}
							else
							{
								leftStringBuilder.Append(letter);
							}
						}
						else
						{
							leftStringBuilder.Append(letter);
						}
					}

					// The whole builder is reassigned on each letter, with a click and a wait of
					// typeDelay. That delay is read anew each time, so speed changes and the
					// cutscene skip apply mid-line.
					typePlayerSound.Play();
					dialogueLeft[j].text = leftStringBuilder.ToString();
					yield return new WaitForSeconds(typeDelay);
				}
			}
			else
			{
				dialogueRight[j].text = dialogueRight[j - 1].text;
				dialogueLeft[j].text = dialogueLeft[j - 1].text;
			}
			j--;
		}

		// For tobacco, the line's topic is switched off so it cannot fire again, and the pause
		// below waits for the tobacco sequence to stop or pass.
		if (linecodeManager.m_gTopicManager.GetTopicValue("tobacco") == true)
		{
			//Prevent re-trigger tobaccos until we execute the sequence
			linecodeManager.TurnOffTopicFor(sLeftSideLineCode);

			forcePauseDialogue = true;
		}

		// Pauses after a forced pause, a topic ender, a silence or a throwaway line. The balloons
		// hide with their text cleared after 2 seconds and reappear when the wait ends.
		if (forcePauseDialogue ||
			linecodeManager.IsTopicEnder(sLeftSideLineCode) ||
			linecodeManager.IsLinecodeSilence(sLeftSideLineCode) ||
			linecodeManager.IsLinecodeThrowaway(sLeftSideLineCode))
		{
			forcePauseDialogue = false;

			yield return new WaitForSeconds(2f);
			SetDialogBalloonsVisible(false, true);

			//I'm so sorry for this, we are gonna wait on tobacco being stopped
			if (linecodeManager.m_gTopicManager.GetTopicValue("tobacco") == true)
			{
				while (!linecodeManager.m_gTopicManager.GetTopicValue("tobaccoStop")
					&& !linecodeManager.m_gTopicManager.GetTopicValue("tobaccoPassed"))
				{
					yield return null;
				}
			}
			else
			{
				//add a random delay to make drivers respond faster
				changedTopicDelay = Random.Range(changedTopicMinDelay, changedTopicMaxDelay) * (1 + ((carReference.currentSpeed - carReference.minSpeed) / (2 * (carReference.topSpeed - carReference.minSpeed))));


				// The delay drawn above grows with speed: a draw of 3 seconds stays 3 at minSpeed
				// and becomes 3 * 1.5 = 4.5 at topSpeed. It is then doubled to 9 in the two race
				// challenges.
				if (MissionManager.challenge == (int)CHALLENGES.C3_RaceDuel || MissionManager.challenge == (int)CHALLENGES.C8_BigRace)
				{
					changedTopicDelay *= 2;
				}

				// The wait is counted frame by frame with deltaTime instead of WaitForSeconds, so
				// clearing pauseDialogue ends it early.
				elapsedTime = 0f;
				while (pauseDialogue && (elapsedTime < changedTopicDelay))
				{
					elapsedTime += Time.deltaTime;
					yield return null;
				}

				pauseDialogue = true;
			}
			SetDialogBalloonsVisible(true, false);
		}

		yield return new WaitForSeconds(dialogueDelay);



		//Start new conversation on the right side (try to talk about the stuff that you discussed on the left)
		if (sRightSideLineCode == null || sRightSideLineCode == "")
		{
			// With nothing queued, a comment linecode is requested for the driver, limited to
			// sLimitConversationToTopic.
			sRightSideLineCode = linecodeManager.GetCommentLinecode(driverName, sLimitConversationToTopic);
		}

		string sCurrentComment = linecodeManager.GetLineByLinecode(sRightSideLineCode);

		if (MissionManager.debugDialogue)
		{
			Debug.Log("Comment: " + sCurrentComment);
		}

		// A comment replaces the response as the last printed line and becomes the topic
		// ProcessSelection drops after too many silences.
		if (!linecodeManager.IsLinecodeSilence(sRightSideLineCode))
		{
			sLastCommentLineCode = sRightSideLineCode;
			sLastLineCodePrinted = sRightSideLineCode; //We prefer the comments over responses
		}

		//update expressions
		string sCharacter = linecodeManager.GetCharacterByLinecode(sRightSideLineCode);
		string sExpression = linecodeManager.GetExpressionByLinecode(sRightSideLineCode);

		// With a character but no expression, the character is changed directly. With an
		// expression, the coroutine variant is started. With neither, nothing changes.
		if (sExpression == null && sCharacter != null)  //camera perspective for monologues vs dual characters; inconsistent; messes up
		{
			expressionsManager.ChangeCharacter(sCharacter);
		}
		else
		if (sExpression != null)
		{
			StartCoroutine(expressionsManager.ChangeCharacter(sCharacter, sExpression));
		}


		// The second pass shifts the history again. After one exchange, row 1 holds the picked
		// line on the left with an empty right side, and row 0 holds the comment on the right with
		// an empty left side.
		j = maxArrayLength - 1;
		while (j > -1)
		{
			if (j == 0)
			{
				dialogueRight[j].SetText("",true);
				dialogueRight[j].ForceMeshUpdate(false, false);
				dialogueLeft[j].SetText("",true);
				dialogueLeft[j].ForceMeshUpdate(false, false);
				leftStringBuilder.Remove(0, leftStringBuilder.Length);
				rightStringBuilder.Remove(0, rightStringBuilder.Length);

				gfxResize(dialogueLeft, dialogueLeftBG);
				gfxResize(dialogueRight, dialogueRightBG);

				newLine = false;
				lettersCount = 0;
				foreach (char letter in sCurrentComment.ToCharArray())
				{
					lettersCount++;

					//Text Spilling Alert System 1.0 TM
					//Adding a line break when the text is over half way, provided that the letter is 'space'
					if (lettersCount > sCurrentComment.Length * 1f / 2f && lettersCount > 10 && bigText == 1)
					{
						if (letter == ' ')
						{
							rightStringBuilder.Append("\n");
							lettersCount = 0;
							newLine = true;
						}
						else
						{
							rightStringBuilder.Append(letter);
						}
					}
					else
					{
						if (newLine && lettersCount == 1)
						{
							if (letter == '?' || letter == '!' || letter == ':')
							{
								rightStringBuilder.Remove(rightStringBuilder.Length - 1, 1);
								rightStringBuilder.Append(" " + letter);
								lettersCount = 50;	//HACK
							}
							else
							{
								rightStringBuilder.Append(letter);
							}
						}
						else
						{
							rightStringBuilder.Append(letter);
						}
					}


					typeNPCSound.Play();
					dialogueRight[j].text = rightStringBuilder.ToString();
					yield return new WaitForSeconds(typeDelay);
				}
			}
			else
			{
				dialogueRight[j].text = dialogueRight[j - 1].text;
				dialogueLeft[j].text = dialogueLeft[j - 1].text;
			}
			j--;
		}


		//Stopping logic
		if (TopicManager.m_recentTopics.Contains("PORTRAITEXIT"))
		{
			// Portrait exit and enter come from the recent topics; exit wins if both are set.
			StartCoroutine(expressionsManager.SpriteExit());
		}
		else
		if (TopicManager.m_recentTopics.Contains("PORTRAITENTER"))
		{
			StartCoroutine(expressionsManager.SpriteEnter());
		}

		// After a right-side ender or throwaway, a map event can hold the conversation.
		// Hitchhikers 1 to 6, the hospital and the bank each wait for their Stop or Passed topic;
		// otherwise the same speed-scaled delay as above is used.
		if (linecodeManager.IsTopicEnder(sRightSideLineCode) || linecodeManager.IsLinecodeThrowaway(sRightSideLineCode))
		{
			yield return new WaitForSeconds(2f);
			SetDialogBalloonsVisible(false, true);

			int i=1;
			// Leaves i at the first match, or at 7 when none of hitch1Seen to hitch6Seen matches.
			for (; i < 7; i++)
			{
				if (linecodeManager.TopicStartsWith(sRightSideLineCode, "hitch" + i + "Seen"))
				{
					break;
				}
			}

			//Decisions... decisions...
			if (i < 7)
			{
				//Clear the latest lineecode
				linecodeManager.TurnOffTopicFor(sLastLineBeforeStop);

				// Drops the topic of the line saved by SetLastLineBeforeStop, then waits frame by
				// frame until this hitchhiker is stopped for or passed.
				while (!linecodeManager.m_gTopicManager.GetTopicValue("hitch" + i + "Stop")
					&& !linecodeManager.m_gTopicManager.GetTopicValue("hitch" + i + "Passed"))
				{
					yield return null;
				}
			}
			else
			if (linecodeManager.TopicStartsWith(sRightSideLineCode, "hospitalSeen"))
			{
				//Clear the latest lineecode
				linecodeManager.TurnOffTopicFor(sLastLineBeforeStop);

				while (!linecodeManager.m_gTopicManager.GetTopicValue("hospitalStop")
					&& !linecodeManager.m_gTopicManager.GetTopicValue("hospitalPassed"))
				{
					yield return null;
				}
			}
			else
			if (linecodeManager.TopicStartsWith(sRightSideLineCode, "bankSeen"))
			{
				//Clear the latest lineecode
				linecodeManager.TurnOffTopicFor(sLastLineBeforeStop);

				while (!linecodeManager.m_gTopicManager.GetTopicValue("bankStop")
					&& !linecodeManager.m_gTopicManager.GetTopicValue("bankPassed"))
				{
					yield return null;
				}
			}
			else
			{
				//add a random delay to make drivers respond faster
				changedTopicDelay = Random.Range(changedTopicMinDelay, changedTopicMaxDelay) * (1 + ((carReference.currentSpeed - carReference.minSpeed) / (2 * (carReference.topSpeed - carReference.minSpeed))));


				if (MissionManager.challenge == (int)CHALLENGES.C3_RaceDuel || MissionManager.challenge == (int)CHALLENGES.C8_BigRace)
				{
					changedTopicDelay *= 2;
				}

				elapsedTime = 0f;
				while (pauseDialogue && (elapsedTime < changedTopicDelay))
				{
					elapsedTime += Time.deltaTime;
					yield return null;
				}

				pauseDialogue = true;
			}
			SetDialogBalloonsVisible(true, false);
		}

		// Empties the slots; they are refilled only after dialogueDelay, and only if options are
		// not skipped.
		ClearOptions();

		bConversationUpdateSemaphore = false;

		if (!bSkipOptions)
		{
			yield return new WaitForSeconds(dialogueDelay);

			UpdateOptions();

			// When all three slots hold silences, the whole system hides. UpdateOptions rebuilds
			// silenceIndex only when it fills two or more responses, so otherwise the earlier
			// flags are read.
			if (silenceIndex[0] && silenceIndex[1] && silenceIndex[2])
			{
				bDialogSystemVisible = false;
				SetDialogBalloonsVisible(false, false);
			}
		}
	}

	/// <summary>
	/// Fills the three slots from the responses linecodeManager returns for the driver. An empty
	/// first entry means no responses, and an empty second means a single response, which is picked
	/// at once. Otherwise TOP and DEF take the first two entries and BOT takes the last.
	/// </summary>
	public virtual void UpdateOptions()
	{
		ClearOptions();

		string[] responseLinecodes = null;

		responseLinecodes = linecodeManager.GetResponseLinecodes(driverName, sLimitConversationToTopic);
		int curLinecode = 0;

		// Returns without clearing selecting, so no countdown starts; the error is not logged at
		// game end or in the tutorial.
		if (responseLinecodes[0] == null || responseLinecodes[0] == "" || responseLinecodes[0].Length == 0)
		{
			if (endGame == false && tutorial==false)
				Debug.LogError("No valid responses returned!");
			return;
		}

		//Auto-select the OR dialog line
		if (responseLinecodes[1] == null || responseLinecodes[1] == "" || responseLinecodes[1].Length == 0)
		{
			if (MissionManager.debugDialogue)
			{
				Debug.Log("Auto-selected Response: " + linecodeManager.GetLineByLinecode(responseLinecodes[0]));
			}

			// ProcessSelection may call UpdateOptions again, so a chain of single silence
			// responses is picked one after another within this call.
			ProcessSelection(responseLinecodes[curLinecode]);
			return;
		}
		else
		{
			// Fresh flags for each fill: index 2 is TOP, 1 is DEF and 0 is BOT.
			silenceIndex = new bool[3];

			optionTOP.UpdateLine(responseLinecodes[0],
								 linecodeManager.GetLineByLinecode(responseLinecodes[0]),
								 linecodeManager.GetPriorityByLinecode(responseLinecodes[0]));
			if (linecodeManager.IsLinecodeSilence(responseLinecodes[0]))
				silenceIndex[2] = true;

			optionDEF.UpdateLine(responseLinecodes[1],
								 linecodeManager.GetLineByLinecode(responseLinecodes[1]),
								 linecodeManager.GetPriorityByLinecode(responseLinecodes[1]));
			if (linecodeManager.IsLinecodeSilence(responseLinecodes[1]))
				silenceIndex[1] = true;

			// BOT takes the last entry, or the one before it if the last is empty; for ["a", "b",
			// ""] it gets "b", the same line as DEF.
			curLinecode = responseLinecodes.Length - 1;

			//In case revert linecode is empty
			if (responseLinecodes[curLinecode] == null || responseLinecodes[curLinecode] == "" )
			{
				curLinecode--;
			}

			optionBOT.UpdateLine(responseLinecodes[curLinecode],
								 linecodeManager.GetLineByLinecode(responseLinecodes[curLinecode]),
								 linecodeManager.GetPriorityByLinecode(responseLinecodes[curLinecode]));
			if (linecodeManager.IsLinecodeSilence(responseLinecodes[curLinecode]))
				silenceIndex[0] = true;
		}

		// Tells Update to start the countdown on its next frame.
		selecting = false;

		selectionGFX.GetComponent<UnityEngine.UI.Image>().enabled = true;
	}

	public virtual void ClearOptions()
	{
		optionTOP.Clear();
		optionDEF.Clear();
		optionBOT.Clear();
	}

	public virtual void HideAll()
	{
		optionTOP.Hide();
		optionDEF.Hide();
		optionBOT.Hide();
	}

	/// <summary>
	/// Deactivates the passenger portrait; SetDialogSystemVisible does not reactivate it while
	/// tutorial is set.
	/// </summary>
	public virtual void HidePassenger()
	{
		expressionsManager.passengerPortrait.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows or hides the whole system: option containers, selection bar, both text columns with
	/// their backgrounds, and the portraits. It does nothing if the system is already in the
	/// requested state. With resetOptions it also clears options and text, stops the countdown when
	/// hiding, and refills the options when showing.
	/// </summary>
	public virtual void SetDialogSystemVisible(bool bVisible, bool resetOptions, bool hidePortrait)
	{
		if (bDialogSystemVisible == bVisible)
		{
			return;
		}

		if (resetOptions)
		ClearOptions();
		int len = 0;

		if (!bVisible)
		{
			if (hidePortrait)
			{
				expressionsManager.driverPortrait.gameObject.SetActive(false);
				expressionsManager.passengerPortrait.gameObject.SetActive(false);
			}

			optionTOP.transform.parent.gameObject.SetActive(false);
			optionDEF.transform.parent.gameObject.SetActive(false);
			optionBOT.transform.parent.gameObject.SetActive(false);
			selectionGFX.gameObject.SetActive(false);

			if (resetOptions)
			StopCoroutine("AutoSelect");

			len = dialogueRight.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueRight[i].enabled = false;
				if (resetOptions)
				{
					dialogueRight[i].SetText("",true);
					dialogueRight[i].ForceMeshUpdate(false, false);
				}
			}

			len = dialogueLeft.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueLeft[i].enabled = false;
				if (resetOptions)
				{
					dialogueLeft[i].SetText("",true);
					dialogueLeft[i].ForceMeshUpdate(false, false);
				}
			}

			len = dialogueRightBG.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueRightBG[i].gameObject.SetActive(false);
			}

			len = dialogueLeftBG.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueLeftBG[i].gameObject.SetActive(false);
			}
		}
		else
		{
			expressionsManager.driverPortrait.gameObject.SetActive(true);
			if(!tutorial)
			expressionsManager.passengerPortrait.gameObject.SetActive(true);

			optionTOP.transform.parent.gameObject.SetActive(true);
			optionDEF.transform.parent.gameObject.SetActive(true);
			optionBOT.transform.parent.gameObject.SetActive(true);
			selectionGFX.gameObject.SetActive(true);

			// bDialogSystemVisible is updated only at the end, so UpdateOptions and anything it
			// starts here still see the old value.
			if (resetOptions)
				UpdateOptions();

			len = dialogueRight.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueRight[i].enabled = true;

				if (resetOptions)
				{
					dialogueRight[i].SetText("",true);
					dialogueRight[i].ForceMeshUpdate(false, false);
				}
			}

			len = dialogueLeft.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueLeft[i].enabled = true;
				if (resetOptions)
				{
					dialogueLeft[i].SetText("",true);
					dialogueLeft[i].ForceMeshUpdate(false, false);
				}
			}

			len = dialogueRightBG.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueRightBG[i].gameObject.SetActive(true);
			}

			len = dialogueLeftBG.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueLeftBG[i].gameObject.SetActive(true);
			}
		}

		bDialogSystemVisible = bVisible;
	}

	/// <summary>
	/// Toggles only the option containers, the selection bar and the balloon backgrounds, and
	/// optionally clears the text. Unlike SetDialogSystemVisible, it leaves bDialogSystemVisible
	/// and the enabled state of the text components unchanged.
	/// </summary>
	public virtual void SetDialogBalloonsVisible(bool bVisible, bool clearText)
	{
		int len = 0;

		optionTOP.transform.parent.gameObject.SetActive(bVisible);
		optionDEF.transform.parent.gameObject.SetActive(bVisible);
		optionBOT.transform.parent.gameObject.SetActive(bVisible);

		selectionGFX.gameObject.SetActive(bVisible);

		len = dialogueRightBG.Length;

		for (int i = 0; i < len; i++)
		{
			dialogueRightBG[i].gameObject.SetActive(bVisible);
		}

		len = dialogueLeftBG.Length;

		for (int i = 0; i < len; i++)
		{
			dialogueLeftBG[i].gameObject.SetActive(bVisible);
		}

		// Text is cleared on hide here, so balloons that reappear after a pause start empty.
		if (clearText)
		{
			len = dialogueRight.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueRight[i].SetText("",true);
				dialogueRight[i].ForceMeshUpdate(false, false);
			}

			len = dialogueLeft.Length;

			for (int i = 0; i < len; i++)
			{
				dialogueLeft[i].SetText("",true);
				dialogueLeft[i].ForceMeshUpdate(false, false);
			}
		}
	}
}
