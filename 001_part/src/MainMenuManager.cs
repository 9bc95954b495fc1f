/*
 * Runs the title-screen menus. One component owns every panel as a CanvasGroup and swaps them
 * through switchCanvas, while m_menuStatus records the current panel so ResetSelection can focus a
 * default button and Update can read panel-specific input. Awake makes sure the shared
 * LanleLiaManager object exists and locks start points and extras according to saved progress.
 * Start then loads GameClass parameters, applies them to the screen, quality and FMOD, and fills
 * every label through TextManager. Option rows edit only local index fields until
 * ConfirmOptions_ConfirmButton copies them into GameClass, saves and reapplies them; starting a
 * game sets static MissionManager fields and loads the LEVEL scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;
using LanleLia.Save;
using LanleLia.Controller;
using LanleLia.Text;
using TMPro;
using System;

[System.Serializable]
public class MainMenuManager : MonoBehaviour
{
    
    /// <summary>
    /// Start point chosen on the start-game panel. CheckStartFrom seeds it from GameClass.startFrom
    /// with fallbacks, the four toggle handlers overwrite it, and LoadGame turns it into
    /// MissionManager fields and the postcard shown.
    /// </summary>
    private StartFrom startFrom;
    /// <summary>
    /// Copied as is into the credits version label by updateTexts.
    /// </summary>
    public string version; 
    /// <summary>
    /// Which panel is active. Callers set it before calling switchCanvas, because ResetSelection
    /// reads it to choose the focused button; Update and OnCancelButton also branch on it.
    /// </summary>
    public MenuStatus m_menuStatus;
    /// <summary>
    /// Set to normal or night by the two main-menu start buttons; nothing in this class reads it
    /// back.
    /// </summary>
    public GameMode m_gameMode;
    
    public EventSystem eventSys;
    public MultiplatformInputModule multiplatformInputModule;
    /// <summary>
    /// Used only in the editor: Awake and every Update replace platformName with the matching
    /// console name, and any layout other than Standalone hides the exit button, the edit-controls
    /// label and the standalone-only options.
    /// </summary>
    public TestConsole testConsoleLayout;
    /// <summary>
    /// Prefix for TextMeshPro inline sprite tags, built as platformName plus a suffix such as
    /// _Cross. The literal KEYBOARD switches hints to plain key names instead.
    /// </summary>
    private string platformName;
    
    /// <summary>
    /// Step counts for the option sliders. Volume indexes map to index/5, so 0 is silent and 5 is
    /// full; the six text speeds are labeled 50% to 100%.
    /// </summary>
    private const int SFX_VOLUMES = 6;
    private const int MUSIC_VOLUMES = 6;
    private const int TEXT_SPEEDS = 6;

    [Header("Background")]
    public CanvasGroup Background_canvasGroup;
    public Image Background_image;
    public Image Background_box;
    public Image Background_logo;
    public TextMeshProUGUI Background_hintLabel;
    
    /// <summary>
    /// LoadGame fades this group from 0 to 1. The three postcard objects below are toggled so only
    /// the one for the chosen start point is visible.
    /// </summary>
    public CanvasGroup Postcard_canvasGroup;
    public GameObject Postcard_Roma;
    public GameObject Postcard_Civitavecchia;
    public GameObject Postcard_Bracciano;
    /// <summary>
    /// Easing for MapLerpTo. It is sampled for t from 0 to 1 and fed to LerpUnclamped, so curve
    /// values outside 0..1 overshoot the target framing.
    /// </summary>
    public AnimationCurve Background_mapCurve;

    [Header("MainMenu")]
    public CanvasGroup MainMenu_canvasGroup;
    public TextMeshProUGUI MainMenu_newGameButtonText;
    public TextMeshProUGUI MainMenu_howToPlayButtonText;
    public TextMeshProUGUI MainMenu_creditsButtonText;
    public TextMeshProUGUI MainMenu_optionsButtonText;
    public TextMeshProUGUI MainMenu_extraButtonText;
    public TextMeshProUGUI MainMenu_exitButtonText;
    
    [Header("StartGame")]
    public CanvasGroup StartGame_canvasGroup;
    public TextMeshProUGUI StartGame_chooseCarButtonText;
    public TextMeshProUGUI StartGame_chooseCarConfirmText;
    public TextMeshProUGUI StartGame_startGameButtonText;
    public TextMeshProUGUI StartGame_StartFromButtonText;
    public ToggleGroup StartGame_StartFromToggleGroup;
    public Toggle StartGame_StartFromIntroToggle;
    public Toggle StartGame_StartFromRomaToggle;
    public Toggle StartGame_StartFromCivToggle;
    public Toggle StartGame_StartFromBraccianoToggle;
    public TextMeshProUGUI StartGame_mainMenuButtonText;
    public SelectCar StartGame_selectCar;
    public RawImage StartGame_line;
    public TextMeshProUGUI StartGame_dialogueTutorial;
    /// <summary>
    /// Which of the three car-color hints TypeTutorial shows, from 0 to 2. ChangeColor cycles it
    /// and a car change resets it to 0.
    /// </summary>
    private int tutorialLine = 0;
    
    [Header("Options")]
    public CanvasGroup Options_canvasGroup;
    public TextMeshProUGUI Options_languageButtonText;
    public TextMeshProUGUI Options_languageValueButtonText;
    public TextMeshProUGUI Options_musicVolumeButtonText;
    public TextMeshProUGUI Options_musicVolumeValueButtonText;
    public TextMeshProUGUI Options_sfxVolumeButtonText;
    public TextMeshProUGUI Options_sfxVolumeValueButtonText;
    public TextMeshProUGUI Options_textSizeButtonText;
    public TextMeshProUGUI Options_textSizeValueButtonText;
    public TextMeshProUGUI Options_textSpeedButtonText;
    public TextMeshProUGUI Options_textSpeedValueButtonText;
    public TextMeshProUGUI Options_vsyncButtonText;
    public TextMeshProUGUI Options_vsyncValueButtonText;
    public TextMeshProUGUI Options_qualityButtonText;
    public TextMeshProUGUI Options_qualityValueButtonText;
    public TextMeshProUGUI Options_resolutionButtonText;
    public TextMeshProUGUI Options_resolutionValueButtonText;
    public TextMeshProUGUI Options_fullscreenButtonText;
    public TextMeshProUGUI Options_fullscreenValueButtonText;
    public TextMeshProUGUI Options_editControlsButtonText;
    public TextMeshProUGUI Options_deleteSavesButtonText;
    public TextMeshProUGUI Options_applyButtonText;
    public TextMeshProUGUI Options_mainMenuButtonText;
    public GameObject[] Options_dotsToDisable;
    
    [Header("HowToPlay")]
    public CanvasGroup HowToPlay_canvasGroup;
    public TextMeshProUGUI HowToPlay_pageButtonText;
    public TextMeshProUGUI HowToPlay_mainMenuButtonText;
    public RawImage[] HowToPlay_images;
    public TextMeshProUGUI HowToPlay_instructionTitleText;
    public TextMeshProUGUI HowToPlay_instructionText;
    /// <summary>
    /// Current how-to-play page, counted from 1. HowToPlay_PageMove wraps it between 1 and
    /// howToPlayTotalPages, and image i is active only when i equals the page minus 1.
    /// </summary>
    private int howToPlayNumberPage = 1;
    private int howToPlayTotalPages = 3;
    
    [Header("Credits")]
    public CanvasGroup Credits_canvasGroup;
    public TextMeshProUGUI Credits_mainMenuButtonText;
    public TextMeshProUGUI Credits_creditsText;
    public ScrollRect Credits_scrollRect;
    public TextMeshProUGUI Credits_versionText;
    
    [Header("ConfirmExit")]
    public CanvasGroup ConfirmExit_canvasGroup;
    public TextMeshProUGUI ConfirmExit_explanationText;
    public TextMeshProUGUI ConfirmExit_noButtonText;
    public TextMeshProUGUI ConfirmExit_yesButtonText;
    
    [Header("ConfirmErase")]
    public CanvasGroup ConfirmErase_canvasGroup;
    public TextMeshProUGUI ConfirmErase_explanationText;
    public TextMeshProUGUI ConfirmErase_noButtonText;
    public TextMeshProUGUI ConfirmErase_yesButtonText;
    
    [Header("Extra")]
    public CanvasGroup Extra_canvasGroup;
    public TextMeshProUGUI Extra_blackWhiteButtonText;
    public TextMeshProUGUI Extra_1978ButtonText;
    public TextMeshProUGUI Extra_MapButtonText;
    public TextMeshProUGUI Extra_ScenicModeButtonText;
    public TextMeshProUGUI Extra_Wheelspedia;
    public Wheelspedia wheelspedia;
    public RawImage Extra_MapHintImage;
    public RawImage Extra_MapHintPS4Image;
    public RawImage Extra_MapHintXBONEImage;
    /// <summary>
    /// True while the extras map fills the screen. Update then handles panning and zooming, and
    /// cancel leaves only the map, not the extras panel.
    /// </summary>
    private bool mapMode = false;
    /// <summary>
    /// Mouse position from the previous frame. A right-button drag moves the map by the difference
    /// each frame.
    /// </summary>
    private Vector3 lastMousePosition;
    /// <summary>
    /// Local scale of the background for each zoom step. Its x component also divides the pan
    /// speed.
    /// </summary>
    public Vector3[] Extra_zoomValues;
    /// <summary>
    /// Largest absolute x and y of the map position for each zoom step. It needs at least as many
    /// entries as Extra_zoomValues, because both arrays are indexed by Extra_currentZoomValue.
    /// </summary>
    public Vector2[] Extra_zoomPositionBounds;
    /// <summary>
    /// Index into both zoom arrays. Extra_MapMode resets it to 0 and each zoom input advances it,
    /// wrapping back to 0.
    /// </summary>
    private int Extra_currentZoomValue = 0;
    public TextMeshProUGUI Extra_mainMenuButtonText;
    
    //Sounds
    [Header("Sounds")]
    public FMODUnity.StudioEventEmitter Sound_changeSelection;
    public FMODUnity.StudioEventEmitter Sound_confirm;
    public FMODUnity.StudioEventEmitter Sound_carColor;
    public FMODUnity.StudioEventEmitter Sound_carChange;
    public FMODUnity.StudioEventEmitter Sound_typePlayer;
    public FMODUnity.StudioEventEmitter Sound_backgroundMusic;
    /// <summary>
    /// Timeline position given to SetTimelinePosition right after Start plays the menu music.
    /// </summary>
    public int Sound_musicStartsAt;
    private bool startIntro = false;
    
    //XboxOne
    [Header("Xbox Specific")]
    public CanvasGroup ConfirmStart_canvasGroup;
    public TextMeshProUGUI ConfirmStart_explanationText;
    public TextMeshProUGUI ConfirmStart_cancelButtonText;
    public TextMeshProUGUI ConfirmStart_continueButtonText;
    
    // Language manager
    TextManager textManager;
    
    // Non-XboxOne specific Parameters
    private string[] resolutions;
    /// <summary>
    /// Index into resolutions, whose entries are written as width, x, height from
    /// Screen.resolutions. ConfirmOptions_ConfirmButton parses the selected entry back into
    /// GameClass.resolution.
    /// </summary>
    private int resIndex;
    
    // XboxOne parameter
    private string[] supportedLanguages;
    /// <summary>
    /// Index into the display names returned by GetSupportedLanguages. Options_LanguageMove wraps
    /// it, and updateTexts selects the language by the name at this index.
    /// </summary>
    private int langIndex;
    
    //XboxOne parameter
    private string[] musicVolumes;
    /// <summary>
    /// Each option index below pairs with a label array. The index is the value stored into
    /// GameClass on confirm; the array only supplies the text shown.
    /// </summary>
    private int musicIndex;
    
    //XboxOne parameter
    private string[] sfxVolumes;
    private int sfxIndex;
    
    //XboxOne parameter
    private string[] textSizes;
    private int textSizeIndex;
    
    //XboxOne parameter
    private string[] textSpeeds;
    private int textSpeedIndex;
    
    //XboxOne parameter
    private string[] vsyncs;
    /// <summary>
    /// Index 0 means Yes and 1 means No. fullscreenIndex follows the same convention.
    /// </summary>
    private int vsyncIndex;
    
    //XboxOne parameter
    private string[] qualitys;
    /// <summary>
    /// Follows the label order 0 low, 1 medium, 2 high. ApplyOptions maps these to engine quality
    /// levels in reverse order.
    /// </summary>
    private int qualityIndex;
    
    //XboxOne parameter
    private string[] fullscreens;
    private int fullscreenIndex;
    
    /// <summary>
    /// Collected once in Start, inactive children included, so a language change can swap every
    /// label between the normal font and Arial.
    /// </summary>
    private ChangeFont[] changeFontComponents;
    
    /// <summary>
    /// Set when LoadGame begins. From then on cancel input is ignored and StartGame_StartGameMove
    /// does not start a second load.
    /// </summary>
    private bool gameStarted = false;

    /// <summary>
    /// Components of the persistent LanleLiaManager object. They are looked up in Start and are
    /// still null during Awake.
    /// </summary>
    private ControllerManager linkToControllerManager;
    private ValroNexInput linkToValroNexInput;
    private SaveManager linkToSaveManager;
    public GameObject lanleLiaManagerPrefab;
    
    /// <summary>
    /// Only in the editor, makes CheckExtras treat the save as having 20 completed endings, so
    /// every extra is unlocked.
    /// </summary>
    public bool debugExtras = false;

    /// <summary>
    /// Seconds left before map input is read again. A zoom sets it to 0.5, matching the roughly
    /// half-second MapLerpTo, so a held key cannot skip through several zoom steps at once.
    /// </summary>
    private float waitTime;
    /// <summary>
    /// Set once a pan moves the map more than one unit in a frame, so the following right-button
    /// release does not count as a zoom click. Cleared on each new right-button press.
    /// </summary>
    private bool wasMoving;
    /// <summary>
    /// Latch that makes one push on the selection axis change the car color only once. It clears
    /// only when the axis reads exactly 0.
    /// </summary>
    private bool changingColor;

    /// <summary>
    /// Runs before Start. It creates the shared manager object if it is missing, hooks up
    /// Wheelspedia and the input module, and applies the save-based locks on start points and
    /// extras before any player input.
    /// </summary>
    public virtual void Awake ()
    {
        // The manager is looked up by name, so the prefab copy is renamed here; Start's
        // GameObject.Find depends on that exact name.
        if (GameObject.Find("LanleLiaManager") == null)
        {
            GameObject lanleLiaManager = Instantiate(lanleLiaManagerPrefab);
            lanleLiaManager.name = "LanleLiaManager";
        }
        
        // A scene object named Wheelspedia has to exist. Its OnEnable is called here directly,
        // ahead of the LoadUnlockedEntries call in Start.
        wheelspedia = (Wheelspedia) GameObject.Find("Wheelspedia").GetComponent(typeof(Wheelspedia));
        wheelspedia.OnEnable();
        
        multiplatformInputModule = (MultiplatformInputModule)eventSys.GetComponent(typeof(MultiplatformInputModule));
        
        CheckStartFrom();
        CheckExtras();
        
        // Button labels are children of their Selectable, so the parent of the text is the object
        // that receives focus. This pattern is used throughout the class.
        eventSys.SetSelectedGameObject(MainMenu_newGameButtonText.transform.parent.gameObject);
        
        InitializeStaticVars();
        
        //FOR TEST ONLY
        if (Application.isEditor) 
        switch(testConsoleLayout)
        {   
            case TestConsole.PS4:
                platformName = "PS4";
                break;
            case TestConsole.WiiU:
                platformName = "WIIU";
                break;
            case TestConsole.XboxOne:
                platformName = "XBONE";
                break;
            case TestConsole.Vita:
                platformName = "VITA";
                break;
        }
    }
    
    /// <summary>
    /// Static fields keep their values across scene loads. Coming back to the menu from a level
    /// would otherwise keep the previous run's mission, car, palette and scenic state, so this
    /// resets them to a fresh game: scene 1, Rome start and the first challenge.
    /// </summary>
    public virtual void InitializeStaticVars()
    {
        MissionManager.completionTime = 0f;
        SelectCar.selectedCar = -1;
        
        MissionManager.sceneIndex = 1;
        MissionManager.selectedScene = 1;
        MissionManager.nextLevel = true;
        MissionManager.startLocation = LOCATIONS.Rome_l0;
        MissionManager.challenge = (int)CHALLENGES.C1_Dialogue;
        MissionManager.selectedEnding = 0;
        
        PaletteManager.isNightTime = false;
        
        PaletteManager.blackWhiteMode = false;
        PaletteManager._1978Mode = false;
        
        GameClass.scenicMode = false;
    }

    /// <summary>
    /// Runs after every Awake, so the manager created there can be found. The order matters:
    /// parameters load before the language index is read and before ApplyOptions and updateTexts
    /// use them.
    /// </summary>
    public virtual void Start()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        m_menuStatus = MenuStatus.mainmenu;
        
        textManager = TextManager.GetInstance();
        
        GameObject lanleLiaManager = GameObject.Find("LanleLiaManager");
        linkToControllerManager = (ControllerManager) lanleLiaManager.GetComponent(typeof(ControllerManager));
        linkToValroNexInput = (ValroNexInput) lanleLiaManager.GetComponent(typeof(ValroNexInput));
        linkToSaveManager = (SaveManager) lanleLiaManager.GetComponent(typeof(SaveManager));
        
        GameClass.LoadParameters();
        wheelspedia.LoadUnlockedEntries();
        
        // Set this always
        supportedLanguages = textManager.GetSupportedLanguages();
        langIndex = textManager.GetCurrentLanguageIndex();
        
        // Pushes the loaded resolution, fullscreen, quality, vsync, language and volumes to the
        // engine and FMOD before any label is filled.
        ApplyOptions();
        
        updateTexts();
        
        // Passing true includes inactive objects, so panels that are hidden at this point are
        // covered too.
        changeFontComponents = GetComponentsInChildren<ChangeFont>(true);
        
        // When the current language needs the special font, every collected label switches to
        // Arial. Options_LanguageMove can switch them back to the normal font later.
        if (textManager.needSpecialFont())
        foreach(ChangeFont f in changeFontComponents)
        {
            f.ChangeFontToArial();
        }
        
        StartGame_selectCar.SetSelecterCar(GameClass.lastUsedCar);
        
        // The main menu's MenuBackgroundPosition gives the starting map framing. switchCanvas
        // later animates between the framings of the panels it swaps.
        MenuBackgroundPosition pos = MainMenu_canvasGroup.GetComponent<MenuBackgroundPosition>();
        Background_image.transform.localPosition = pos.Map_Pos;
        Background_image.transform.localScale = pos.Map_Scale;
        
        Sound_backgroundMusic.Play();
        Sound_backgroundMusic.SetTimelinePosition(Sound_musicStartsAt);
    }
    
    /// <summary>
    /// Locks extras by number of completed endings. Below 2 the whole Extra menu is disabled, below
    /// 3 the 1978 mode, below 4 the map and below 5 the scenic mode. With 3 endings, for example,
    /// Extra and 1978 stay usable while map and scenic are disabled. It only ever sets interactable
    /// to false and never turns it back on.
    /// </summary>
    public virtual void CheckExtras()
    {
        int endingsCount = SaveMap.GetInt("completedEndings");
        
        if(debugExtras && Application.isEditor)
        {
            endingsCount = 20;
        }
        
        if(endingsCount < 2)
        {
           (( Selectable)MainMenu_extraButtonText.transform.parent.GetComponent(typeof(Selectable))).interactable = false;
        }
        if(endingsCount < 3)
        {
            ((Selectable)Extra_1978ButtonText.transform.parent.GetComponent(typeof(Selectable))).interactable = false;
        }
        if(endingsCount < 4)
        {
            ((Selectable)Extra_MapButtonText.transform.parent.GetComponent(typeof(Selectable))).interactable = false;
        }
        if(endingsCount < 5)
        {
           (( Selectable)Extra_ScenicModeButtonText.transform.parent.GetComponent(typeof(Selectable))).interactable = false;
        }
    }    
    
    /// <summary>
    /// Decides which start-point toggles are visible and which one is on. It starts from
    /// GameClass.startFrom, turning None into Roma. An unplayed tutorial forces Intro and hides the
    /// Roma toggle, and an unreached town hides its toggle and falls back to Roma. Example: a saved
    /// Bracciano start, with the tutorial played but Bracciano not reached, ends with Roma on and
    /// the Bracciano toggle hidden.
    /// </summary>
    public virtual void CheckStartFrom()
    {
        int endingsCount = SaveMap.GetInt("completedEndings");
        
        if(endingsCount >= 4)
        {
            SaveMap.GetBool("reachedCivitavecchia", true);
            SaveMap.GetBool("reachedBracciano", true);
        }
        
        startFrom = (StartFrom) GameClass.startFrom;
        
        if(startFrom == StartFrom.None)
        {
            startFrom = StartFrom.Roma;
        }
        
        if(!SaveMap.GetBool("tutorialPlayed")) 
        {
            StartGame_StartFromRomaToggle.gameObject.SetActive(false);
            startFrom = StartFrom.Intro;
        }   
        
        if(!SaveMap.GetBool("reachedCivitavecchia"))
        {
            StartGame_StartFromCivToggle.gameObject.SetActive(false);
            if(startFrom == StartFrom.Civitavecchia)
            {
                startFrom = StartFrom.Roma;
            }
        }
        
        if(!SaveMap.GetBool("reachedBracciano"))
        {
            StartGame_StartFromBraccianoToggle.gameObject.SetActive(false);
            if(startFrom == StartFrom.Bracciano)
            {
                startFrom = StartFrom.Roma;
            }
        }
        
        // After the fallbacks above, startFrom is never None here; Intro turns its own toggle on.
        if(startFrom == StartFrom.Intro)
        {
            StartGame_StartFromIntroToggle.isOn = true;
            StartGame_StartFromRomaToggle.isOn = false;
            StartGame_StartFromCivToggle.isOn = false;
            StartGame_StartFromBraccianoToggle.isOn = false;
        }
        else if(startFrom == StartFrom.Roma)
        {
            StartGame_StartFromIntroToggle.isOn = false;
            StartGame_StartFromRomaToggle.isOn = true;
            StartGame_StartFromCivToggle.isOn = false;
            StartGame_StartFromBraccianoToggle.isOn = false;
        }
        else if(startFrom == StartFrom.Civitavecchia)
        {
            StartGame_StartFromIntroToggle.isOn = false;
            StartGame_StartFromRomaToggle.isOn = false;
            StartGame_StartFromCivToggle.isOn = true;
            StartGame_StartFromBraccianoToggle.isOn = false;
        }
        else if(startFrom == StartFrom.Bracciano)
        {
            StartGame_StartFromIntroToggle.isOn = false;
            StartGame_StartFromRomaToggle.isOn = false;
            StartGame_StartFromCivToggle.isOn = false;
            StartGame_StartFromBraccianoToggle.isOn = true;
        }
    }
    
    /// <summary>
    /// Animates the background map between two framings. t grows by twice the frame time, so the
    /// move lasts about half a second. The curve value, not t, drives LerpUnclamped. The last
    /// sample inside the loop is for a t below 1, so the final assignments set the exact end
    /// values. Nothing stops an earlier run of this coroutine, so when several overlap, the one
    /// that writes last in a frame decides the result.
    /// </summary>
    public virtual IEnumerator MapLerpTo(Vector3 startPos, Vector3 startScale, Vector3 endPos, Vector3 endScale)
    {
        float t = 0f;
        float curveValue = Background_mapCurve.Evaluate(t);
        
        Background_image.transform.localPosition = startPos;
        Background_image.transform.localScale = startScale;
        
        while(t < 1f)
        {
            Background_image.transform.localPosition = Vector3.LerpUnclamped(startPos, endPos, curveValue);
            Background_image.transform.localScale = Vector3.LerpUnclamped(startScale, endScale, curveValue);
            
            t += Time.deltaTime*2f;
            
            curveValue = Background_mapCurve.Evaluate(t);
            
            yield return null;
        }
        
        Background_image.transform.localPosition = endPos;
        Background_image.transform.localScale = endScale;
    }
    
    /// <summary>
    /// Per frame, Update handles map panning and zooming while mapMode is on, sizes the tutorial
    /// text, scrolls the credits, reads car-picker mouse and color input, and detects the platform
    /// for hints. It also watches for a key chord that opens the controls editor.
    /// </summary>
    public virtual void Update ()
    {
        if(mapMode)
        {
            Vector3 pos = Background_image.transform.localPosition;
            
            // While waitTime counts down after a zoom, no panning or zoom input is read at all.
            if(waitTime <= 0f)
            {
                // A new right-button press starts a possible click, so the drag flag left by the
                // last gesture is cleared.
                if(Input.GetMouseButtonDown(1))
                {
                    wasMoving = false;
                }
                
                // Zoom triggers are either Control key, the triangle button, or releasing the
                // right mouse button without having dragged. The Control keys are read as held, so
                // waitTime is what spaces out repeated zooms.
                if((Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl) || Input.GetMouseButtonUp(1) || linkToControllerManager.TriggeredTriangleButton()) && !wasMoving)
                {
                    Vector3 ret = pos;
                    Extra_currentZoomValue++;
                    // Past the last zoom step, the index wraps to step 0 and the map recenters at
                    // zero; otherwise the zoom keeps the current position. With three zoom values,
                    // presses go to step 1, then 2, then back to 0, centered.
                    if(Extra_currentZoomValue == Extra_zoomValues.Length)
                    {
                        Extra_currentZoomValue = 0;
                        ret = Vector3.zero;
                    }
                    
                    StartCoroutine(MapLerpTo(pos, Background_image.transform.localScale, ret, Extra_zoomValues[Extra_currentZoomValue]));
                    waitTime = 0.5f;
                }
                
                // Pan speed is 300 units per second divided by the zoom x scale, so a scale of 2
                // pans at 150 per second. Each arrow key moves the image opposite to its own
                // direction.
                float scaleFactor = Extra_zoomValues[Extra_currentZoomValue].x;
                bool applyCorrection = false;
                
                if(Input.GetKey(KeyCode.LeftArrow))
                {
                    pos.x += Time.deltaTime*(300f/scaleFactor);
                    applyCorrection = true;
                }
                if(Input.GetKey(KeyCode.RightArrow))
                {
                    pos.x -= Time.deltaTime*(300f/scaleFactor);
                    applyCorrection = true;                    
                }
                if(Input.GetKey(KeyCode.UpArrow))
                {
                    pos.y -= Time.deltaTime*(300f/scaleFactor);
                    applyCorrection = true;
                }
                if(Input.GetKey(KeyCode.DownArrow))
                {
                    pos.y += Time.deltaTime*(300f/scaleFactor);
                    applyCorrection = true;
                }
                
                // Subtracting last minus current adds the raw screen-space mouse delta, so the map
                // follows the cursor while the right button is held.
                if(Input.GetMouseButton(1))
                {
                    pos -= lastMousePosition - Input.mousePosition;
                    applyCorrection = true;
                }
                
                if(applyCorrection)
                {
                    // Clamps the position to the bounds of the current zoom step. With bounds
                    // (200, 100), a position of (250, -130) becomes (200, -100).
                    pos.x = Mathf.Clamp(pos.x, -Extra_zoomPositionBounds[Extra_currentZoomValue].x, Extra_zoomPositionBounds[Extra_currentZoomValue].x);
                    pos.y = Mathf.Clamp(pos.y, -Extra_zoomPositionBounds[Extra_currentZoomValue].y, Extra_zoomPositionBounds[Extra_currentZoomValue].y);
                    
                    // A move of more than one unit marks a drag, so the next right-button release
                    // pans without zooming.
                    if((pos - Background_image.transform.localPosition).magnitude > 1f)
                        wasMoving = true;
                    
                    Background_image.transform.localPosition = pos;
                }
            }
            else
            {
                waitTime -= Time.deltaTime;
            }
             // Recorded every frame, including during waitTime, so a drag that begins after a zoom
             // does not jump by the mouse motion made while waiting.
             lastMousePosition = Input.mousePosition;
             
            if(mapMode)
            {
                // Escape, a left click anywhere, or the circle button leaves map mode.
                if((Input.GetKey(KeyCode.Escape) || Input.GetMouseButtonDown(0) || linkToControllerManager.TriggeredCircleButton()))
                {
                    ExitMapMode();
                }    
            }
        }
        
        // The tutorial dialogue follows the text-size option every frame: size 11 for small (0),
        // 18 for any other value.
        if(GameClass.textSize == 0)
            StartGame_dialogueTutorial.fontSize = 11;
        else
            StartGame_dialogueTutorial.fontSize = 18;
        
        if(m_menuStatus == MenuStatus.credits)
        {
            // Lowers the normalized scroll by 0.01 per second. MainMenu_CreditsButton starts it at
            // 1, the top, so going from top to bottom at 0 takes about 100 seconds.
            Credits_scrollRect.verticalNormalizedPosition = Credits_scrollRect.verticalNormalizedPosition - Time.deltaTime*0.01f;
        }
        else if(m_menuStatus == MenuStatus.chooseCar)
        {
            // Press left or right (or click left or right)
            if (Input.GetMouseButtonDown(0) && Input.mousePosition.y < (Screen.height / 2))
            {
                // A left click in the lower half of the screen (mouse y is measured from the
                // bottom) acts as a left or right move on the car picker, depending on which
                // horizontal half it lands in.
                if(Input.mousePosition.x < Screen.width / 2)
                {
                    // This is like pressing left
                    AxisEventData eventData = new AxisEventData(eventSys);
                    eventData.moveDir = MoveDirection.Left;
                    
                    StartCoroutine(StartGame_ChooseYourCarMove(eventData));   
                }
                else
                {
                    // This is like pressing right
                    AxisEventData eventData = new AxisEventData(eventSys);
                    eventData.moveDir = MoveDirection.Right;
                    
                    StartCoroutine(StartGame_ChooseYourCarMove(eventData));   
                }
            }
            
            // Press color change
            
            float verticalImput = linkToValroNexInput.GetSelection();
            
            // A tilt beyond 0.1 in either direction changes the color once. changingColor blocks
            // repeats until the input returns to exactly 0, so a small leftover value between 0
            // and 0.1 keeps the latch set.
            if(Mathf.Abs(verticalImput) > 0.1f && !changingColor)
            {
                ChangeColor();
                changingColor = true;
            } 
            
            if(verticalImput == 0f)
            {
                changingColor = false; 
            } 
        }
        
        // The input module's control status sets both the hint platform and GameClass.controls: 0
        // for the XboxOne status, 1 for anything else, which is shown as KEYBOARD.
        if (multiplatformInputModule.m_controlStatus == MultiplatformInputModule.ControlStatus.XboxOne)
        {
            platformName = "XBONE";
            GameClass.controls = 0;
        }
        else
        {
            platformName = "KEYBOARD";
            GameClass.controls = 1;
        }
        
        // In the editor, the test layout overrides the detected platform every frame. Standalone
        // has no case, so the detected value stays.
        if (Application.isEditor)
        switch(testConsoleLayout)
        {   
            case TestConsole.PS4:
                platformName = "PS4";
                break;
            case TestConsole.WiiU:
                platformName = "WIIU";
                break;
            case TestConsole.XboxOne:
                platformName = "XBONE";
                break;
            case TestConsole.Vita:
                platformName = "VITA";
                break;
        }
        
        // Refreshed every frame so the confirm hint follows the platform detected just above.
        UpdateHint();
        
        // Holding Left Shift, C and E together opens the controls editor. The check repeats on
        // every frame the three keys stay down.
        if(Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.C) && Input.GetKey(KeyCode.E))
        {
            Options_EditControlsButton();
        }
    }
    
    /// <summary>
    /// Builds the confirm hint from the ACCELERATE_X_CONFIRM text by replacing [xxx]. Keyboard gets
    /// the word Enter, WIIU gets the platform's _Circle sprite and every other platform gets its
    /// _Cross sprite.
    /// </summary>
    public virtual void UpdateHint()
    {
        string s = "";
        
        if(platformName == "KEYBOARD")
            s = "Enter";
        else if(platformName == "WIIU")
            s = "<sprite name=\"" + platformName + "_Circle\">";
        else
            s = "<sprite name=\"" + platformName + "_Cross\">";
        
        Background_hintLabel.text = textManager.GetText("ACCELERATE_X_CONFIRM").Replace("[xxx]", s);  
    }

    /// <summary>
    /// Applies the language at langIndex first, so every GetText below uses it. It then rewrites
    /// the labels on all panels, hidden ones included, and ends with UpdateOptionsText so the
    /// option values are relabeled too. It runs at Start, when the options panel opens and after
    /// each language step.
    /// </summary>
    public virtual void updateTexts()
    {
        textManager.setLanguageByDisplayWord(supportedLanguages[langIndex]);
        GameClass.language = textManager.currLang;
        
        MainMenu_newGameButtonText.text = textManager.GetText("New game");
        MainMenu_howToPlayButtonText.text = textManager.GetText("HOW_TO_PLAY");
        MainMenu_creditsButtonText.text = textManager.GetText("Credits");
        MainMenu_optionsButtonText.text = textManager.GetText("Options");
        MainMenu_extraButtonText.text = textManager.GetText("Extra");
        
        UpdateHint();
        
        StartGame_chooseCarButtonText.text = textManager.GetText("ChooseYourCar").ToUpper();
        StartGame_startGameButtonText.text = textManager.GetText("StartGame");
        StartGame_StartFromButtonText.text = textManager.GetText("StartFrom").ToUpper() + " ";
        StartGame_mainMenuButtonText.text = textManager.GetText("Mainmenu");
        StartGame_chooseCarConfirmText.text = textManager.GetText("CONFIRM");
        
        HowToPlay_mainMenuButtonText.text = textManager.GetText("Mainmenu");
        // The [xxx] placeholder in HOW_TO_PLAY_X_3 becomes the current page number, for example 2.
        HowToPlay_pageButtonText.text = textManager.GetText("HOW_TO_PLAY_X_3").Replace("[xxx]", "" + howToPlayNumberPage);
        
        Credits_mainMenuButtonText.text = textManager.GetText("Mainmenu");
        // Seventeen leading blank lines sit above the credits, so the auto-scroll starts on empty
        // space before the text comes into view.
        Credits_creditsText.text = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n" + textManager.GetCredits();
        Credits_versionText.text = version;
        
        Options_applyButtonText.text = textManager.GetText("Apply");
        Options_deleteSavesButtonText.text = textManager.GetText("Erase");
        Options_mainMenuButtonText.text = textManager.GetText("Mainmenu");
        
        // Each extra shows its localized mode name followed by Yes or No, taken from the current
        // static flag.
        Extra_blackWhiteButtonText.text = textManager.GetText("ModeBlackWhite")+": "+((PaletteManager.blackWhiteMode) ? textManager.GetText("Yes") : textManager.GetText("No"));
        Extra_1978ButtonText.text = textManager.GetText("Mode1978")+": "+((PaletteManager._1978Mode) ? textManager.GetText("Yes") : textManager.GetText("No"));
        Extra_MapButtonText.text = textManager.GetText("Map");
        Extra_ScenicModeButtonText.text = textManager.GetText("ModeScenic")+": "+((GameClass.scenicMode) ? textManager.GetText("Yes") : textManager.GetText("No"));
        Extra_mainMenuButtonText.text = textManager.GetText("Mainmenu");
        
        ConfirmErase_noButtonText.text = textManager.GetText("No").ToUpper();
        ConfirmErase_yesButtonText.text = textManager.GetText("Yes").ToUpper();
        ConfirmErase_explanationText.text = textManager.GetText("QuestionErase");

        ConfirmExit_noButtonText.text = textManager.GetText("No").ToUpper();
        ConfirmExit_yesButtonText.text = textManager.GetText("Yes").ToUpper();
        ConfirmExit_explanationText.text = textManager.GetText("ConfirmExit");
        
        // The gamertag update is sent only when an object named Button_Gamertag exists in the
        // scene.
        GameObject goGamertag = GameObject.Find("Button_Gamertag");
        if(goGamertag != null)
        {
            goGamertag.SendMessage("UpdateGamertag");
        }
        
        // Update "Back From Xbox One login" panel
        ConfirmStart_cancelButtonText.text = textManager.GetText("CancelAccountPicker").ToUpper();
        ConfirmStart_continueButtonText.text = textManager.GetText("Continue").ToUpper();
        ConfirmStart_explanationText.text = textManager.GetText("NoUserLoginedAtStartup");
        
        // Exit and the controls editor are shown only in builds or with the Standalone test
        // layout, the same condition UpdateOptionsText uses for the display options.
        if(!Application.isEditor || testConsoleLayout == TestConsole.Standalone)
        {
            MainMenu_exitButtonText.transform.parent.gameObject.SetActive(true);
            MainMenu_exitButtonText.text = textManager.GetText("Exit");
            
            Options_editControlsButtonText.text = textManager.GetText("EditControl");
        }
        
        UpdateOptionsText();
    }
    
    /// <summary>
    /// Rebuilds every option label array in the current language and derives each index from
    /// GameClass. Out-of-range stored values are corrected in GameClass as well: volumes and text
    /// speed fall back to 5, and quality falls back to 1 where it is shown. These corrections reach
    /// disk only when ConfirmOptions_ConfirmButton saves.
    /// </summary>
    public virtual void UpdateOptionsText()
    {
        // Language value update
        
        supportedLanguages = textManager.GetSupportedLanguages();
        langIndex = textManager.GetCurrentLanguageIndex();
        
        Options_languageButtonText.text = textManager.GetText("Language");
        Options_languageValueButtonText.text = supportedLanguages[langIndex];
        
        // Setting up SFX
        
        Options_sfxVolumeButtonText.text = textManager.GetText("SFX Volume");
        sfxVolumes = new string[SFX_VOLUMES];
        sfxVolumes[0] = "0";
        sfxVolumes[1] = "1";
        sfxVolumes[2] = "2";
        sfxVolumes[3] = "3";
        sfxVolumes[4] = "4";
        sfxVolumes[5] = "5";
        
        // Example: a stored sfxVolume of 9 shows 5 and rewrites GameClass.sfxVolume to 5.
        if ((GameClass.sfxVolume >= 0) && (GameClass.sfxVolume <= 5))
            sfxIndex = GameClass.sfxVolume;
        else
        {
            sfxIndex = 5;
            GameClass.sfxVolume = 5;
        }
        Options_sfxVolumeValueButtonText.text = sfxVolumes[sfxIndex];
        
        // Setting up music volume

        Options_musicVolumeButtonText.text = textManager.GetText("Music Volume");
        musicVolumes = new string[MUSIC_VOLUMES];
        musicVolumes[0] = "0";
        musicVolumes[1] = "1";
        musicVolumes[2] = "2";
        musicVolumes[3] = "3";
        musicVolumes[4] = "4";
        musicVolumes[5] = "5";
        
        if ((GameClass.musicVolume >= 0) && (GameClass.musicVolume <= 5))
            musicIndex = GameClass.musicVolume;
        else
        {
            musicIndex = 5;
            GameClass.musicVolume = 5;
        }
        Options_musicVolumeValueButtonText.text = musicVolumes[musicIndex];
        
        // Setting up text size
        
        Options_textSizeButtonText.text = textManager.GetText("TXT_SIZE");
        textSizes = new string[2];
        textSizes[0] = textManager.GetText("TXT_SMALL");
        textSizes[1] = textManager.GetText("TXT_BIG");
        
        // Any nonzero textSize counts as big, index 1.
        if (GameClass.textSize == 0)    
            textSizeIndex = 0;
        else
            textSizeIndex = 1;
        Options_textSizeValueButtonText.text = textSizes[textSizeIndex];
        
        // Setting up text speed
        
        Options_textSpeedButtonText.text = textManager.GetText("TXT_SPEED");
        // Six speeds labeled 50% to 100% in steps of 10%. GameClass.textSpeed stores the index,
        // not the percentage.
        textSpeeds = new string[TEXT_SPEEDS];
        textSpeeds[0] = "50%";
        textSpeeds[1] = "60%";
        textSpeeds[2] = "70%";
        textSpeeds[3] = "80%";
        textSpeeds[4] = "90%";
        textSpeeds[5] = "100%";
        
        if ((GameClass.textSpeed >= 0) && (GameClass.textSpeed <= 5))
            textSpeedIndex = GameClass.textSpeed;
        else
        {
            textSpeedIndex = 5;
            GameClass.textSpeed = 5;
        }
        Options_textSpeedValueButtonText.text = textSpeeds[textSpeedIndex];
        
        // If not XboxOne...
        if (!Application.isEditor || testConsoleLayout == TestConsole.Standalone)
        {
            // Resolution
            Options_resolutionButtonText.text = textManager.GetText("Resolution");
            Resolution[] supportedRes = Screen.resolutions;
            
            if(Debug.isDebugBuild)
            {
                string str = "RESOLUTIONS\n";
                
                for(int i=0; i<Screen.resolutions.Length;i++)
                {
                    str += Screen.resolutions[i] + "\n";
                }
                
                Debug.Log(str);
                
                Debug.Log("Screen.currentResolution " +Screen.width + "x" +Screen.height);
            }
            
            // resIndex stays -1 until a match is found. If the list holds the same size more than
            // once, for example at different refresh rates, the loop keeps the last matching
            // index.
            resolutions = new string[supportedRes.Length];
            resIndex = -1;
            
            // A stored 0x0 resolution means none has been saved yet. The current window size is
            // matched instead and, if found, stored in GameClass so later confirms start from it.
            if(GameClass.resolution.width == 0 && GameClass.resolution.height == 0)
            {
                for(int i = 0; i < supportedRes.Length; i++)
                {
                    if( Screen.width == supportedRes[i].width && Screen.height == supportedRes[i].height )
                    {
                        resIndex = i;
                    }
                    
                    resolutions[i] = supportedRes[i].width + "x" + supportedRes[i].height;
                }
                
                if(resIndex > -1)
                {
                    GameClass.resolution = supportedRes[resIndex];
                }
            }
            else
            {
                for(int i = 0; i < supportedRes.Length; i++)
                {
                    if( GameClass.resolution.width == supportedRes[i].width && GameClass.resolution.height == supportedRes[i].height )
                    {
                        resIndex = i;
                    }
                    
                    resolutions[i] = supportedRes[i].width + "x" + supportedRes[i].height;
                }
            }
            
            // With no match, for example a saved size the display no longer lists, the last entry
            // of the list is selected.
            if(resIndex == -1)
            {
                resIndex = resolutions.Length-1;
            }
            
            Options_resolutionValueButtonText.text = resolutions[resIndex];
            Options_fullscreenButtonText.text = textManager.GetText("Fullscreen");

            // Fullscreen
            
            fullscreens = new string[2];
            fullscreens[0] = textManager.GetText("Yes");
            fullscreens[1] = textManager.GetText("No");
            
            if (GameClass.fullscreen)
                fullscreenIndex = 0;
            else
                fullscreenIndex = 1;
            Options_fullscreenValueButtonText.text = fullscreens[fullscreenIndex];
            
            // Quality
            
            Options_qualityButtonText.text= textManager.GetText("Quality");
            qualitys = new string[3];
            qualitys[0] = textManager.GetText("QualityLow");
            qualitys[1] = textManager.GetText("QualityMedium");
            qualitys[2] = textManager.GetText("QualityHigh");
            
            // Stored qualities outside 0..2 fall back to medium, index 1.
            if ((GameClass.quality >= 0) && (GameClass.quality <= 2))
                qualityIndex = GameClass.quality;
            else
            {
                qualityIndex = 1;
                GameClass.quality = 1;
            }
            Options_qualityValueButtonText.text = qualitys[qualityIndex];
            
            // Vertical Sync
            
            Options_vsyncButtonText.text = textManager.GetText("VSync");
            vsyncs = new string[2];
            vsyncs[0] = textManager.GetText("Yes");
            vsyncs[1] = textManager.GetText("No");
            
            if (GameClass.vsync)
                vsyncIndex = 0;
            else
                vsyncIndex = 1;
            Options_vsyncValueButtonText.text = vsyncs[vsyncIndex];
        }
        else
        {
            // Hide parameters valid for Windows (only)
            HideStandaloneOptions();
        }
    }
    
    /// <summary>
    /// Fills the how-to-play title for the current page. Keyboard uses the _TITLE key with key
    /// names in [xxx] and [yyy]; other platforms use the _TITLE_CONSOLE key with sprite tags. Page
    /// 1 on keyboard, and page 2 on consoles, fill only [xxx] and replace [yyy] with an empty
    /// string.
    /// </summary>
    public virtual void SetInstructionTitleText()
    {
        string s1 = "";
        string s2 = "";
        
        if(howToPlayNumberPage == 1)
        {
            if(platformName == "KEYBOARD")
                s1 = "Spacebar";
            else
                s1 = "<sprite name=\"" + platformName + "_Cross\">";
        }
        else if(howToPlayNumberPage == 2)
        {
            if(platformName == "KEYBOARD")
            {
                s1 = "Left Arrow";
                s2 = "Right Arrow";
            }
            else
                s1 = "<sprite name=\"" + platformName + "_Left\">";
        }
        else if(howToPlayNumberPage == 3)
        {
            if(platformName == "KEYBOARD")
            {
                s1 = "Up Arrow";
                s2 = "Down Arrow";
            }
            else
            {
                s1 = "<sprite name=\"" + platformName + "_Right\">";
                s2 = "<sprite name=\"" + platformName + "_Square\">";
            }
        }
        
        string key = "INSTRUCTIONS_" + howToPlayNumberPage + "_TITLE_CONSOLE";
        
        if(platformName == "KEYBOARD")
            key = "INSTRUCTIONS_" + howToPlayNumberPage + "_TITLE";
        
        HowToPlay_instructionTitleText.text = textManager.GetText(key).Replace("[xxx]", s1).Replace("[yyy]", s2);
    }
    
    /// <summary>
    /// Hides both the label and the value button of resolution, fullscreen, quality and vsync, plus
    /// every object listed in Options_dotsToDisable.
    /// </summary>
    public virtual void HideStandaloneOptions()
    {
        Options_resolutionButtonText.transform.parent.gameObject.SetActive(false);
        Options_resolutionValueButtonText.transform.parent.gameObject.SetActive(false);
        Options_fullscreenButtonText.transform.parent.gameObject.SetActive(false);
        Options_fullscreenValueButtonText.transform.parent.gameObject.SetActive(false);
        Options_qualityButtonText.transform.parent.gameObject.SetActive(false);
        Options_qualityValueButtonText.transform.parent.gameObject.SetActive(false);
        Options_vsyncButtonText.transform.parent.gameObject.SetActive(false);
        Options_vsyncValueButtonText.transform.parent.gameObject.SetActive(false);

        for (int i = 0; i < Options_dotsToDisable.Length; i++)
        {
            Options_dotsToDisable[i].SetActive(false);
        }
    }
    
    #region UI Fade and Scroll
    
    /// <summary>
    /// Swaps panels instantly. The new panel is shown and focused first, with focus chosen from
    /// m_menuStatus, so callers set the status before calling this; then the old panel is hidden.
    /// When both panels carry a MenuBackgroundPosition, the map animates between their framings.
    /// Either argument may be null.
    /// </summary>
    public virtual void switchCanvas(CanvasGroup oldOne, CanvasGroup newOne)
    {
        if(newOne != null)
        {
            showCanvas(newOne);
            ResetSelection();
        }
        if(oldOne != null)
            hideCanvas(oldOne);
        
        if(newOne != null && oldOne != null)
        {
            MenuBackgroundPosition oldPos = oldOne.GetComponent<MenuBackgroundPosition>();
            MenuBackgroundPosition newPos = newOne.GetComponent<MenuBackgroundPosition>();
            
            if(oldPos != null && newPos != null)
                StartCoroutine(MapLerpTo(oldPos.Map_Pos, oldPos.Map_Scale, newPos.Map_Pos, newPos.Map_Scale));
        }
        
        UpdateHint();
    }
    
    public virtual void showCanvas(CanvasGroup newOne)
    {
        newOne.alpha = 1;
        newOne.interactable = true;
        newOne.blocksRaycasts = true;
        
    }
    public virtual void hideCanvas(CanvasGroup oldOne)
    {
        oldOne.alpha = 0;
        oldOne.interactable = false;
        oldOne.blocksRaycasts = false;
    }
    /// <summary>
    /// Fades alpha over 1/t seconds, so t = 2 takes half a second. i is not clamped, but Mathf.Lerp
    /// clamps it, and the last step lands on alphaEnd without yielding again.
    /// </summary>
    public virtual IEnumerator fadeCanvas(CanvasGroup canv, float alphaStart, float alphaEnd, float t)
    {
        float i = 0.0f;
        float rate = t;
        //Step 2, fade in/out
        while (i < 1.0f)
        {
            i += Time.deltaTime * rate;
            canv.alpha = Mathf.Lerp(alphaStart, alphaEnd, i);
            if (i < 1.0f)
                yield return null;
        }
    }  
    /// <summary>
    /// Uses the same timing as fadeCanvas, starting from the source's current volume.
    /// </summary>
    public virtual IEnumerator fadeMusic(AudioSource src, float volumeEnd, float t)
    {
        float volumeStart = src.volume;
        float i = 0.0f;
        float rate = t;
        //Step 2, fade in/out
        while (i < 1.0f)
        {
            i += Time.deltaTime * rate;
            src.volume = Mathf.Lerp(volumeStart, volumeEnd, i);
            if (i < 1.0f)
                yield return null;
        }
    }
    
    #endregion UI Fade and Scroll
    
    #region UI navigation and Buttons

    /// <summary>
    /// Back and cancel handler, keyed by the name of the panel the input came from; the first panel
    /// whose name matches wins, so the names need to differ. Leaving options saves them, as the
    /// main-menu button does. The car picker returns to the start-game buttons instead of leaving
    /// the panel, and cancel on the main menu opens the exit confirmation.
    /// </summary>
    public virtual void OnCancelButton(string name_Canvas)
    {
        if(gameStarted)
            return;
        
        if (MainMenu_canvasGroup.name.Equals(name_Canvas))
        {
            MainMenu_ExitButton();
        }
        else if (StartGame_canvasGroup.name.Equals(name_Canvas))
        {
            if(m_menuStatus == MenuStatus.chooseCar)
            {
                m_menuStatus = MenuStatus.startgame;
                StartGame_ConfirmCar();
            }
            else
            {
                m_menuStatus = MenuStatus.mainmenu;
                switchCanvas(StartGame_canvasGroup, MainMenu_canvasGroup);
            }
        }
        else if (ConfirmErase_canvasGroup.name.Equals(name_Canvas))
        {
            m_menuStatus = MenuStatus.options;
            switchCanvas(ConfirmErase_canvasGroup, Options_canvasGroup);
        }
        else if (ConfirmExit_canvasGroup.name.Equals(name_Canvas))
        {
            m_menuStatus = MenuStatus.mainmenu;
            switchCanvas(ConfirmExit_canvasGroup, MainMenu_canvasGroup);
        }
        else if (Options_canvasGroup.name.Equals(name_Canvas))
        {
            ConfirmOptions_ConfirmButton(true);
            m_menuStatus = MenuStatus.mainmenu;
            switchCanvas(Options_canvasGroup, MainMenu_canvasGroup);
        }
        else if (HowToPlay_canvasGroup.name.Equals(name_Canvas))
        {
            m_menuStatus = MenuStatus.mainmenu;
            switchCanvas(HowToPlay_canvasGroup, MainMenu_canvasGroup);
        }
        else if (Credits_canvasGroup.name.Equals(name_Canvas))
        {
            m_menuStatus = MenuStatus.mainmenu;
            switchCanvas(Credits_canvasGroup, MainMenu_canvasGroup);
        }
        else if (ConfirmStart_canvasGroup.name.Equals(name_Canvas))
        {
            m_menuStatus = MenuStatus.startgame;
            switchCanvas(ConfirmStart_canvasGroup, StartGame_canvasGroup);
        }
        else if (Extra_canvasGroup.name.Equals(name_Canvas))
        {
            // In map mode, cancel keeps the extras panel open; the check below leaves only the
            // map.
            if(!mapMode)
            {
                m_menuStatus = MenuStatus.mainmenu;
                switchCanvas(Extra_canvasGroup, MainMenu_canvasGroup);
            }
        }
        
        if(mapMode)
        {
            ExitMapMode();
        }
    }
    
    /// <summary>
    /// Undoes Extra_MapMode. The panel and background chrome come back, all three hint images are
    /// turned off, and the map animates from wherever it was panned or zoomed to the extras panel's
    /// framing.
    /// </summary>
    private void ExitMapMode()
    {
        mapMode = false;
        Extra_canvasGroup.alpha = 1f;
        Extra_canvasGroup.interactable = true;
        Background_box.enabled = true;
        Background_logo.enabled = true;
        Background_hintLabel.enabled = true;
        Extra_MapHintImage.enabled = false;
        Extra_MapHintPS4Image.enabled = false;
        Extra_MapHintXBONEImage.enabled = false;
        
        MenuBackgroundPosition pos = Extra_canvasGroup.GetComponent<MenuBackgroundPosition>();
        
        StartCoroutine(MapLerpTo(Background_image.transform.localPosition, 
            Background_image.transform.localScale, 
            pos.Map_Pos, 
            pos.Map_Scale));
    }

   public virtual void Sound_ConfirmButton()
    {
        Sound_confirm.Play();
    }
   
    /// <summary>
    /// Horizontal navigation on the selected row: Left gives -1, Right +1 and any other direction
    /// 0. A 0 still plays the selection sound and reaches the handler with the value unchanged. The
    /// row is found by comparing the selected object's name with each row button's name. Volumes,
    /// text speed and resolution stop at their ends; language, text size, vsync, quality,
    /// fullscreen and pages wrap around.
    /// </summary>
    public virtual void MoveMenu(AxisEventData eventData)
    {
        int increment = 0;
        
        string selectedObjName = null;
        
        selectedObjName = eventData.selectedObject.name;
        
        increment = 0;
        
        // Consider only X axis movements.
        if (eventData.moveDir == MoveDirection.Left)
        {
            increment = -1;
        }
        else if (eventData.moveDir == MoveDirection.Right)
        {
            increment = +1;
        }
        
        Sound_changeSelection.Play();
        
        // Left/Right work only on selected buttons
        if (selectedObjName.Equals(Options_languageButtonText.transform.parent.gameObject.name))
        {
            Options_LanguageMove(increment);
        }
        else if (selectedObjName.Equals(Options_musicVolumeButtonText.transform.parent.gameObject.name))
        {
            Options_MusicMoveClamped(increment);
        }
        else if (selectedObjName.Equals(Options_sfxVolumeButtonText.transform.parent.gameObject.name))
        {
            Options_SFXMoveClamped(increment);
        }
        else if (selectedObjName.Equals(Options_textSizeButtonText.transform.parent.gameObject.name))
        {
            Options_TextSizeMove(increment);
        }
        else if (selectedObjName.Equals(Options_textSpeedButtonText.transform.parent.gameObject.name))
        {
            Options_TextSpeedMoveClamped(increment);
        }
        else if (selectedObjName.Equals(Options_vsyncButtonText.transform.parent.gameObject.name))
        {
            Options_VSyncMove(increment);
        }
        else if (selectedObjName.Equals(Options_qualityButtonText.transform.parent.gameObject.name))
        {
            Options_QualityMove(increment);
        }
        else if (selectedObjName.Equals(Options_resolutionButtonText.transform.parent.gameObject.name))
        {
            Options_ResolutionMoveClamped(increment);
        }
        else if (selectedObjName.Equals(Options_fullscreenButtonText.transform.parent.gameObject.name))
        {
            Options_FullscreenMove(increment);
        }
        else if (selectedObjName.Equals(HowToPlay_pageButtonText.transform.parent.gameObject.name))
        {
            HowToPlay_PageMove(increment);
        }
        else if (selectedObjName.Equals(StartGame_chooseCarConfirmText.transform.parent.gameObject.name))
        {
            StartCoroutine(StartGame_ChooseYourCarMove(eventData));
        }
    }
    
    #endregion UI navigation and Buttons
        
    #region MainMenu UI Buttons

    /// <summary>
    /// ConfirmCar runs first, so the start-game panel always opens on its button layout even if it
    /// was left in car-picking mode.
    /// </summary>
    public virtual void MainMenu_NewGameButton()
    {
        m_gameMode = GameMode.normal;
        m_menuStatus = MenuStatus.startgame;
        
        StartGame_ConfirmCar();
        
        switchCanvas(MainMenu_canvasGroup, StartGame_canvasGroup);
    }

    public virtual void MainMenu_NightModeButton()
    {
        m_gameMode = GameMode.night;
        m_menuStatus = MenuStatus.startgame;
        switchCanvas(MainMenu_canvasGroup, StartGame_canvasGroup);
    }

    /// <summary>
    /// Always reopens on page 1, showing its image, title and instructions before the panel
    /// appears.
    /// </summary>
    public virtual void MainMenu_HowToPlayButton()
    {
        howToPlayNumberPage = 1;
        HowToPlay_pageButtonText.text = textManager.GetText("HOW_TO_PLAY_X_3").Replace("[xxx]", "" + howToPlayNumberPage);
        for(int i = 0; i < HowToPlay_images.Length; ++i)
        {
            HowToPlay_images[i].gameObject.SetActive(i == howToPlayNumberPage-1);
        }
        
        SetInstructionTitleText();
        HowToPlay_instructionText.text = textManager.GetText("INSTRUCTIONS_" + howToPlayNumberPage);
        m_menuStatus = MenuStatus.howtoplay;
        switchCanvas(MainMenu_canvasGroup, HowToPlay_canvasGroup);
    }

    public virtual void MainMenu_CreditsButton()
    {
        m_menuStatus = MenuStatus.credits;
        // 1 is the top of the scroll area; Update scrolls down from here.
        Credits_scrollRect.verticalNormalizedPosition = 1;
        switchCanvas(MainMenu_canvasGroup, Credits_canvasGroup);
    }

    public virtual void MainMenu_OptionsButton()
    {
        m_menuStatus = MenuStatus.options;
        // Rebuilding the labels resets every option index from GameClass, which drops index
        // changes that were never confirmed.
        updateTexts();
        switchCanvas(MainMenu_canvasGroup, Options_canvasGroup);
    }

    public virtual void MainMenu_ExtraButton()
    {
        m_menuStatus = MenuStatus.extra;
        switchCanvas(MainMenu_canvasGroup, Extra_canvasGroup);
    }
    
    public virtual void MainMenu_ExitButton()
    {
        m_menuStatus = MenuStatus.confirmexit;
        switchCanvas(MainMenu_canvasGroup, ConfirmExit_canvasGroup);
    }
    
    #endregion MainMenu UI Buttons

    #region StartGame UI Buttons

    /// <summary>
    /// Enters car picking. It hides the start-game buttons and the line, shows and focuses the
    /// confirm button, activates the picker and shows the tutorial text for the current
    /// tutorialLine.
    /// </summary>
    public virtual void StartGame_ChooseYourCar()
    {
        m_menuStatus = MenuStatus.chooseCar;
        
        StartGame_startGameButtonText.transform.parent.gameObject.SetActive(false);
        StartGame_StartFromButtonText.transform.parent.gameObject.SetActive(false);
        StartGame_mainMenuButtonText.transform.parent.gameObject.SetActive(false);
        StartGame_chooseCarButtonText.transform.parent.gameObject.SetActive(false);
        
        StartGame_chooseCarConfirmText.transform.parent.gameObject.SetActive(true);
        
        StartGame_line.gameObject.SetActive(false);
        
        eventSys.SetSelectedGameObject(StartGame_chooseCarConfirmText.transform.parent.gameObject);
        
        StartGame_selectCar.active = true;
        
        StartGame_dialogueTutorial.transform.parent.gameObject.SetActive(true);
        StopCoroutine("TypeTutorial");
        StartCoroutine("TypeTutorial",tutorialLine);
    }
    
    /// <summary>
    /// Leaves car picking and stores SelectCar.selectedCar as GameClass.lastUsedCar, which Start
    /// uses to preselect the car the next time the menu opens. Focus goes to Start Game.
    /// </summary>
    public virtual void StartGame_ConfirmCar()
    {
        m_menuStatus = MenuStatus.startgame;
        StartGame_selectCar.active = false;
        
        StartGame_dialogueTutorial.transform.parent.gameObject.SetActive(false);
        StopCoroutine("TypeTutorial");
        GameClass.lastUsedCar = SelectCar.selectedCar;
        StartGame_line.gameObject.SetActive(true);
        StartGame_chooseCarConfirmText.transform.parent.gameObject.SetActive(false);
        
        StartGame_chooseCarButtonText.transform.parent.gameObject.SetActive(true);
        StartGame_startGameButtonText.transform.parent.gameObject.SetActive(true);
        StartGame_StartFromButtonText.transform.parent.gameObject.SetActive(true);
        StartGame_mainMenuButtonText.transform.parent.gameObject.SetActive(true);
        
        eventSys.SetSelectedGameObject(StartGame_startGameButtonText.transform.parent.gameObject);
    }
    
    public virtual IEnumerator StartGame_ChooseYourCarMove(AxisEventData eventData)
    {
        int increment = 0;
        
        // Consider only X axis movements.
        if (eventData.moveDir == MoveDirection.Left)
        {
            increment = -1;
        }
        else if (eventData.moveDir == MoveDirection.Right)
        {
            increment = +1;
        }
        
        if(increment != 0)
        {
            bool canChangeSelection = StartGame_selectCar.CanChangeSelection(increment);
            
            if(canChangeSelection)
            {
                StopCoroutine("TypeTutorial");
                StartCoroutine(StartGame_selectCar.ChangeSelection(increment, StartGame_dialogueTutorial.transform.parent.gameObject));
                Sound_carChange.Play();
                tutorialLine = 0;
                yield return new WaitForSeconds(1.0f);
                if(m_menuStatus == MenuStatus.chooseCar)
                {
                    StartGame_dialogueTutorial.transform.parent.gameObject.SetActive(true);
                    StopCoroutine("TypeTutorial");
                    StartCoroutine("TypeTutorial",tutorialLine);
                }
            }
        }
        else
            yield break;
    }
    
    /// <summary>
    /// The toggle callbacks act only when a toggle turns on, and the isPlaying check ignores calls
    /// outside play mode. Each one records the choice both locally and in GameClass.startFrom and
    /// moves focus back to Start Game.
    /// </summary>
    public virtual void StartGame_StartFromIntroChanged(bool newValue)
    {
        if(newValue && Application.isPlaying)
        {
            eventSys.SetSelectedGameObject(StartGame_startGameButtonText.transform.parent.gameObject);     
            startFrom = StartFrom.Intro;
            GameClass.startFrom = (int)StartFrom.Intro;
            
            Sound_confirm.Play();
        }
    }
    
    public virtual void StartGame_StartFromRomaChanged(bool newValue)
    {
        if(newValue && Application.isPlaying)
        {
            eventSys.SetSelectedGameObject(StartGame_startGameButtonText.transform.parent.gameObject);     
            startFrom = StartFrom.Roma;
            GameClass.startFrom = (int)StartFrom.Roma;
            
            Sound_confirm.Play();
        }
    }      
    
    public virtual void StartGame_StartFromCivChanged(bool newValue)
    {
        if(newValue && Application.isPlaying)
        {
            eventSys.SetSelectedGameObject(StartGame_startGameButtonText.transform.parent.gameObject);     
            startFrom = StartFrom.Civitavecchia;
            GameClass.startFrom = (int)StartFrom.Civitavecchia;
            
            Sound_confirm.Play();
        }
    }
    
    public virtual void StartGame_StartFromBracChanged(bool newValue)
    {
        if(newValue && Application.isPlaying)
        {
            eventSys.SetSelectedGameObject(StartGame_startGameButtonText.transform.parent.gameObject);     
            startFrom = StartFrom.Bracciano;
            GameClass.startFrom = (int)StartFrom.Bracciano;
            
            Sound_confirm.Play();
        }
    }
    
public virtual void ChangeColor()
    {
        tutorialLine ++;
        if(tutorialLine > 2)
        {
            tutorialLine = 0;
        }
        
        Sound_carColor.Play();
        StopCoroutine("TypeTutorial");
        StartCoroutine("TypeTutorial",tutorialLine);
        StartGame_selectCar.ChangeColor();
    }
    
    public virtual void StartGame_StartGameMove()
    {
        if(!gameStarted)
            StartCoroutine(LoadGame());
    }
    
    /// <summary>
    /// Starts the chosen run. It sets MissionManager for the start point (scene 7 for the intro,
    /// scene 1 otherwise, plus a flag for Civitavecchia or Bracciano), shows the matching postcard,
    /// locks the menu panels, fades the postcard in and then loads the LEVEL scene. gameStarted is
    /// set before the first yield, so start and cancel input are ignored during the fade.
    /// </summary>
    public virtual IEnumerator LoadGame()
    {   
        MissionManager.selectedScene = 1;
        MissionManager.startFromCivitavecchia = false;
        MissionManager.startFromBracciano = false;
        
        Postcard_Roma.SetActive(true);
        Postcard_Civitavecchia.SetActive(false);
        Postcard_Bracciano.SetActive(false);
        
        switch(startFrom)
        {
            // Roma has no case and keeps the defaults set above: scene 1, no start flags and the
            // Roma postcard.
            case StartFrom.Intro:
                MissionManager.selectedScene = 7;
            break;
            case StartFrom.Civitavecchia:
                MissionManager.startFromCivitavecchia = true;
                Postcard_Roma.SetActive(false);
                Postcard_Civitavecchia.SetActive(true);
                Postcard_Bracciano.SetActive(false);
            break;
            case StartFrom.Bracciano:
                MissionManager.startFromBracciano = true;
                Postcard_Roma.SetActive(false);
                Postcard_Civitavecchia.SetActive(false);
                Postcard_Bracciano.SetActive(true);
            break;
        }
        
        gameStarted = true;
        ConfirmStart_canvasGroup.interactable = false;
        ConfirmErase_canvasGroup.interactable = false;
        ConfirmExit_canvasGroup.interactable = false;
        Credits_canvasGroup.interactable = false;
        HowToPlay_canvasGroup.interactable = false;
        MainMenu_canvasGroup.interactable = false;
        Options_canvasGroup.interactable = false;
        StartGame_canvasGroup.interactable = false;
        
        Background_hintLabel.text = textManager.GetText("Loading");
                      
        MissionManager.showPostcard = true;
        
        float alpha = 0f;
            
        // Alpha rises by one per second, so the fade takes about a second; Clamp01 caps it at 1,
        // which ends the loop.
        while(alpha < 1f)
        {
            Postcard_canvasGroup.alpha = alpha;
            alpha += 1f*Time.deltaTime;
            
            alpha = Mathf.Clamp01(alpha);
            yield return null;
        }
        
        //Check for achievement
        dialogueSystem.silentSageAchievement = true;
        car.notGameAchievement = true;
        
        // The load runs in single mode, so the level replaces this menu scene and reads the static
        // MissionManager values set above.
        SceneManager.LoadSceneAsync("LEVEL");
    }

    public virtual void StartGame_MainMenuMove()
    {
        m_menuStatus = MenuStatus.mainmenu;
        switchCanvas(StartGame_canvasGroup, MainMenu_canvasGroup);
    }
    
    #endregion StartGame UI Buttons
    
    #region Options UI buttons
    
    /// <summary>
    /// Clicking a row label moves focus to its value button, and the value buttons further down
    /// move it back, so focus hops both ways within each row.
    /// </summary>
    public virtual void Options_LanguageButton()
    {
        eventSys.SetSelectedGameObject(Options_languageValueButtonText.transform.parent.gameObject);
    }

    public virtual void Options_MusicButton()
    {
        eventSys.SetSelectedGameObject(Options_musicVolumeValueButtonText.transform.parent.gameObject);
    }

    public virtual void Options_SFXButton()
    {
        eventSys.SetSelectedGameObject(Options_sfxVolumeValueButtonText.transform.parent.gameObject);
    }

    public virtual void Options_VSyncButton()
    {
        eventSys.SetSelectedGameObject(Options_vsyncValueButtonText.transform.parent.gameObject);
    }

    public virtual void Options_QualityButton()
    {
        eventSys.SetSelectedGameObject(Options_qualityValueButtonText.transform.parent.gameObject);
    }

    public virtual void Options_ResolutionButton()
    {
        eventSys.SetSelectedGameObject(Options_resolutionValueButtonText.transform.parent.gameObject);
    }

    public virtual void Options_FullscreenButton()
    {
        eventSys.SetSelectedGameObject(Options_fullscreenValueButtonText.transform.parent.gameObject);
    }
    
    public virtual void Options_LanguageValueButton()
    {
        eventSys.SetSelectedGameObject(Options_languageButtonText.transform.parent.gameObject);
    }

    public virtual void Options_MusicValueButton()
    {
        eventSys.SetSelectedGameObject(Options_musicVolumeButtonText.transform.parent.gameObject);
    }

    public virtual void Options_SFXValueButton()
    {
        eventSys.SetSelectedGameObject(Options_sfxVolumeButtonText.transform.parent.gameObject);
    }

    public virtual void Options_VSyncValueButton()
    {
        eventSys.SetSelectedGameObject(Options_vsyncButtonText.transform.parent.gameObject);
    }

    public virtual void Options_QualityValueButton()
    {
        eventSys.SetSelectedGameObject(Options_qualityButtonText.transform.parent.gameObject);
    }

    public virtual void Options_ResolutionValueButton()
    {
        eventSys.SetSelectedGameObject(Options_resolutionButtonText.transform.parent.gameObject);
    }

    public virtual void Options_FullscreenValueButton()
    {
        eventSys.SetSelectedGameObject(Options_fullscreenButtonText.transform.parent.gameObject);
    }
    
    /// <summary>
    /// C# % keeps the sign, so stepping left from 0 gives -1, which is then mapped to the last
    /// language. With 4 languages, stepping right from 3 gives 4 % 4 = 0. The font switches for the
    /// new language, and updateTexts then applies that language at once, before any confirm.
    /// </summary>
    public virtual void Options_LanguageMove(int increment)
    {
        langIndex = (langIndex + increment) % supportedLanguages.Length;
        if (langIndex == -1) langIndex = supportedLanguages.Length - 1;
        
        Options_languageValueButtonText.text = supportedLanguages[langIndex];
        
        if (textManager.needSpecialFont(supportedLanguages[langIndex]))
        foreach(ChangeFont f in changeFontComponents)
        {
            f.ChangeFontToArial();
        }
        else
        foreach(ChangeFont f in changeFontComponents)
        {
            f.ChangeFontToNormal();
        }
        
        updateTexts();
    }

    /// <summary>
    /// Clamps the index to 0..5 and applies it to FMOD immediately: index 3 sets the music volume
    /// to 3/5 = 0.6. GameClass keeps the old value until the options are confirmed.
    /// </summary>
    public virtual void Options_MusicMoveClamped(int increment)
    {
        musicIndex += increment;
        
        musicIndex = Mathf.Clamp(musicIndex, 0, 5);
        
        Options_musicVolumeValueButtonText.text = musicVolumes[musicIndex];
        
        FMODIntegration.SetMusicVolume(1f*musicIndex/5f);
    }
    
    /// <summary>
    /// Wrapping variant: right from 5 gives 0 and left from 0 gives 5. MoveMenu calls the clamped
    /// variant.
    /// </summary>
    public virtual void Options_MusicMove(int increment)
    {
        musicIndex = (musicIndex + increment) % 6;
        if (musicIndex == -1) musicIndex = 5;
        Options_musicVolumeValueButtonText.text = musicVolumes[musicIndex];
        
        FMODIntegration.SetMusicVolume(1f*musicIndex/5f);
    }

    /// <summary>
    /// Clamps the index to 0..5 and sets the FMOD effects volume to index/5 at once, so index 0
    /// mutes effects. GameClass changes only on confirm.
    /// </summary>
    public virtual void Options_SFXMoveClamped(int increment)
    {
        sfxIndex += increment;
        
        sfxIndex = Mathf.Clamp(sfxIndex, 0, 5);
        
        Options_sfxVolumeValueButtonText.text = sfxVolumes[sfxIndex];
        
        FMODIntegration.SetSFXVolume(1f*sfxIndex/5f);
    }
    
    /// <summary>
    /// Wrapping variant of the effects step, mapping -1 to 5; MoveMenu calls the clamped variant.
    /// </summary>
    public virtual void Options_SFXMove(int increment)
    {
        sfxIndex = (sfxIndex + increment) % 6;
        if (sfxIndex == -1) sfxIndex = 5;
        Options_sfxVolumeValueButtonText.text = sfxVolumes[sfxIndex];
        
        FMODIntegration.SetSFXVolume(1f*sfxIndex/5f);
    }
    
    /// <summary>
    /// Only the label changes here; GameClass.textSize follows on confirm.
    /// </summary>
    public virtual void Options_TextSizeMove(int increment)
    {
        textSizeIndex = (textSizeIndex + increment) % textSizes.Length;
        if (textSizeIndex == -1) textSizeIndex = textSizes.Length - 1;
        Options_textSizeValueButtonText.text = textSizes[textSizeIndex];
    }

    /// <summary>
    /// Clamps the index to 0..5, from 50% to 100%; the value is stored only on confirm.
    /// </summary>
    public virtual void Options_TextSpeedMoveClamped(int increment)
    {
        textSpeedIndex += increment;
        
        textSpeedIndex = Mathf.Clamp(textSpeedIndex, 0, 5);
        
        Options_textSpeedValueButtonText.text = textSpeeds[textSpeedIndex];
    }
    
    public virtual void Options_TextSpeedMove(int increment)
    {
        textSpeedIndex = (textSpeedIndex + increment) % 6;
        if (textSpeedIndex == -1) textSpeedIndex = 5;
        Options_textSpeedValueButtonText.text = textSpeeds[textSpeedIndex];
    }
    
    /// <summary>
    /// With two entries, either direction toggles between Yes and No.
    /// </summary>
    public virtual void Options_VSyncMove(int increment)
    {
        vsyncIndex = (vsyncIndex + increment) % vsyncs.Length;
        if (vsyncIndex == -1) vsyncIndex = vsyncs.Length - 1;
        Options_vsyncValueButtonText.text = vsyncs[vsyncIndex];
    }
    
    /// <summary>
    /// Wraps through low, medium and high: left from 0 gives -1, which is mapped to 2.
    /// </summary>
    public virtual void Options_QualityMove(int increment)
    {
        qualityIndex = (qualityIndex + increment) % qualitys.Length;
        if (qualityIndex == -1) qualityIndex = qualitys.Length - 1;
        Options_qualityValueButtonText.text = qualitys[qualityIndex];
    }

    /// <summary>
    /// Wrapping variant over the resolution list; MoveMenu calls the clamped one.
    /// </summary>
    public virtual void Options_ResolutionMove(int increment)
    {
        resIndex = (resIndex + increment) % resolutions.Length;
        if (resIndex == -1) resIndex = resolutions.Length - 1;
        Options_resolutionValueButtonText.text = resolutions[resIndex];
    }

    /// <summary>
    /// Stays between the first and last listed resolution. Nothing is applied until confirm parses
    /// the selected label.
    /// </summary>
    public virtual void Options_ResolutionMoveClamped(int increment)
    {
        resIndex += increment;
        
        resIndex = Mathf.Clamp(resIndex, 0, resolutions.Length-1);
        Options_resolutionValueButtonText.text = resolutions[resIndex];
    }
    
    public virtual void Options_FullscreenMove(int increment)
    {
        fullscreenIndex = (fullscreenIndex + increment) % fullscreens.Length;
        if (fullscreenIndex == -1) fullscreenIndex = fullscreens.Length - 1;
        Options_fullscreenValueButtonText.text = fullscreens[fullscreenIndex];
    }
    
    /// <summary>
    /// Loads the EDITCONTROLS scene asynchronously, replacing this menu.
    /// </summary>
    public virtual void Options_EditControlsButton()
    {
        SceneManager.LoadSceneAsync("EDITCONTROLS");
    }
    
    /// <summary>
    /// Erasing always goes through the confirmation panel, which focuses No first.
    /// </summary>
    public virtual void Options_DeleteSavesButton()
    {
        m_menuStatus = MenuStatus.confirmerase;
        switchCanvas(Options_canvasGroup, ConfirmErase_canvasGroup);
    }
    
    public virtual void Options_ApplyButton()
    {
        ConfirmOptions_ConfirmButton(true);
    }
    
    /// <summary>
    /// Leaving options saves them, the same as Apply, before returning to the main menu.
    /// </summary>
    public virtual void Options_MainMenuButton()
    {
        ConfirmOptions_ConfirmButton(true);
        m_menuStatus = MenuStatus.mainmenu;
        switchCanvas(Options_canvasGroup, MainMenu_canvasGroup);
    }
    
    #endregion Options UI buttons
    
    #region HowToPlay UI Buttons
    
    /// <summary>
    /// Wraps pages from 1 to howToPlayTotalPages: left from 1 reaches 0 and becomes 3, and right
    /// from 3 reaches 4 and becomes 1. The page label, image, title and instructions are then
    /// refreshed for the new page.
    /// </summary>
    public virtual void HowToPlay_PageMove(int increment)
    {
        howToPlayNumberPage += increment;
        
        // Page only from 1 to 3
        if (howToPlayNumberPage == 0)
        {
            howToPlayNumberPage = howToPlayTotalPages;
        }
        else if (howToPlayNumberPage == (howToPlayTotalPages+1))
        {
            howToPlayNumberPage = 1;
        }
        
        HowToPlay_pageButtonText.text = textManager.GetText("HOW_TO_PLAY_X_3").Replace("[xxx]", "" + howToPlayNumberPage);
        
        for(int i = 0; i < HowToPlay_images.Length; ++i)
        {
            HowToPlay_images[i].gameObject.SetActive(i == howToPlayNumberPage-1);
        }
        
        SetInstructionTitleText();
        
        HowToPlay_instructionText.text = textManager.GetText("INSTRUCTIONS_" + howToPlayNumberPage);
    }
    
    public virtual void HowToPlay_MainMenuButton()
    {
        m_menuStatus = MenuStatus.mainmenu;
        switchCanvas(HowToPlay_canvasGroup, MainMenu_canvasGroup);
    }
    
    #endregion HowToPlay UI Buttons
    
    #region Credits UI Buttons
    
     public virtual void Credits_MainMenuButton()
    {
        m_menuStatus = MenuStatus.mainmenu;
        switchCanvas(Credits_canvasGroup, MainMenu_canvasGroup);
    }
    
    #endregion Credits UI Buttons
    
    #region ConfirmExit UI Buttons
    
    /// <summary>
    /// Yes quits the application; No returns to the main menu.
    /// </summary>
    public virtual void ConfirmExit_ConfirmButton(bool choice)
    {
        if (choice)
        {
            Application.Quit();
        }
        else
        {
            m_menuStatus = MenuStatus.mainmenu;
            switchCanvas(ConfirmExit_canvasGroup, MainMenu_canvasGroup);
        }
    }
    
    #endregion ConfirmExit UI Buttons
    
    #region ConfirmErase UI Buttons
    
    /// <summary>
    /// Yes wipes every saved key, then rebuilds everything that was read from the save, in the same
    /// order as startup: parameters, Wheelspedia entries, option labels, the car list with car 2
    /// selected, the start-point and extras locks, and finally it saves and applies the reloaded
    /// options. Either answer returns to the options panel.
    /// </summary>
    public virtual void ConfirmErase_ConfirmButton(bool choice)
    {
        if (choice)
        {
            SaveMap.DeleteAll();
            GameClass.LoadParameters();
            wheelspedia.LoadUnlockedEntries();
            UpdateOptionsText();
            StartGame_selectCar.GenerateCars();
            StartGame_selectCar.SetSelecterCar(2);
            CheckStartFrom();
            CheckExtras();
            ConfirmOptions_ConfirmButton(true);
        }
        
        m_menuStatus = MenuStatus.options;
        switchCanvas(ConfirmErase_canvasGroup, Options_canvasGroup);
    }
    
    #endregion ConfirmErase UI Buttons

    #region Extra UI Buttons

    /// <summary>
    /// Flips the static flag and relabels the button. InitializeStaticVars resets these flags on
    /// each Awake, so they last only until the menu is loaded again.
    /// </summary>
    public virtual void Extra_BlackWhiteMode()
    {
        PaletteManager.blackWhiteMode = !PaletteManager.blackWhiteMode;
        Extra_blackWhiteButtonText.text = textManager.GetText("ModeBlackWhite")+": "+((PaletteManager.blackWhiteMode) ? textManager.GetText("Yes") : textManager.GetText("No"));
    }

    public virtual void Extra_1978Mode()
    {
        PaletteManager._1978Mode = !PaletteManager._1978Mode;
        Extra_1978ButtonText.text = textManager.GetText("Mode1978")+": "+((PaletteManager._1978Mode) ? textManager.GetText("Yes") : textManager.GetText("No"));
    }

    public virtual void Extra_ScenicMode()
    {
        GameClass.scenicMode = !GameClass.scenicMode;
        Extra_ScenicModeButtonText.text = textManager.GetText("ModeScenic")+": "+((GameClass.scenicMode) ? textManager.GetText("Yes") : textManager.GetText("No"));
    }    
    
    /// <summary>
    /// The extras panel stays non-interactive until Wheelspedia calls the close callback passed
    /// here.
    /// </summary>
    public virtual void Extra_WheelspediaOpen()
    {
        wheelspedia.Show(Extra_WheelspediaClose);
        Extra_canvasGroup.interactable = false;
    }
    
    public void Extra_WheelspediaClose()
    {
        Extra_canvasGroup.interactable = true;
    }
    
    /// <summary>
    /// Enters the map view at zoom step 0, centered at zero, hides the extras panel and the
    /// background chrome, and shows the keyboard map hint. Update takes over input until
    /// ExitMapMode runs.
    /// </summary>
    public virtual void Extra_MapMode()
    {
        mapMode = true;
        lastMousePosition = Input.mousePosition;
        Extra_currentZoomValue = 0;
        
        Vector3 pos = Background_image.transform.localPosition; 
        
        StartCoroutine(MapLerpTo(pos, Background_image.transform.localScale,
            Vector3.zero, 
            Extra_zoomValues[Extra_currentZoomValue]));
        
        Extra_canvasGroup.alpha = 0;
        Extra_canvasGroup.interactable = false;
        
        Background_box.enabled = false;
        Background_logo.enabled = false;
        Background_hintLabel.enabled = false;
        Extra_MapHintImage.enabled = true;
    }
    
    public virtual void Extra_MainMenuButton()
    {
        m_menuStatus = MenuStatus.mainmenu;
        switchCanvas(Extra_canvasGroup, MainMenu_canvasGroup);   
    }
    
    #endregion Extra UI Buttons

    #region ConfirmOptions UI Buttons
    
    /// <summary>
    /// Commits the local option indexes to GameClass, saves them and applies them. Display options
    /// are copied only where they exist, in builds or with the Standalone test layout. A false
    /// choice does nothing.
    /// </summary>
    public virtual void ConfirmOptions_ConfirmButton(bool choice)
    {
        if (choice)
        {
            // Only for platform Windows
            if(!Application.isEditor || testConsoleLayout == TestConsole.Standalone)
            {
                // "x"[0] is the char x, so the label 1920x1080 splits into 1920 and 1080.
                string[] currResolution = resolutions[resIndex].Split("x"[0]);
                GameClass.resolution.width = int.Parse(currResolution[0]);
                GameClass.resolution.height = int.Parse(currResolution[1]);
                
                if (fullscreenIndex == 0)
                    GameClass.fullscreen = true;
                else if (fullscreenIndex == 1)
                    GameClass.fullscreen = false;
                
                GameClass.quality = qualityIndex;
                
                if (vsyncIndex == 0)
                    GameClass.vsync = true;
                else if (vsyncIndex == 1)
                    GameClass.vsync = false;
            }
            
            textManager.setLanguageByDisplayWord(supportedLanguages[langIndex]);
            GameClass.language = textManager.currLang;
            
            GameClass.sfxVolume = sfxIndex;
            GameClass.musicVolume = musicIndex;
            
            GameClass.textSize = textSizeIndex;
            GameClass.textSpeed = textSpeedIndex;
            
            GameClass.SaveParameters();
            
            ApplyOptions();
        }
    }
    
    /// <summary>
    /// Pushes the GameClass settings to the engine. A 0x0 resolution skips SetResolution, and
    /// Screen.fullScreen then overrides that call's fullscreen argument. Quality maps in reverse: 0
    /// (low) selects level 2, 1 selects 1 and 2 (high) selects 0. Volumes become index/5 for FMOD,
    /// so 5 gives 1.0.
    /// </summary>
    public virtual void ApplyOptions()
    {
        if(GameClass.resolution.width > 0 && GameClass.resolution.height > 0)
        {
            Screen.SetResolution(GameClass.resolution.width, GameClass.resolution.height, true);
        }
        
        Screen.fullScreen = GameClass.fullscreen;
        
        if (GameClass.quality == 0)
            QualitySettings.SetQualityLevel(2, true);
        else if (GameClass.quality == 1)
            QualitySettings.SetQualityLevel(1, true);
        else if(GameClass.quality == 2)
            QualitySettings.SetQualityLevel(0, true);
        
        if (GameClass.vsync == true)
            QualitySettings.vSyncCount = 1;
        else
            QualitySettings.vSyncCount = 0;
        
        textManager.currLang = GameClass.language;
        
        FMODIntegration.SetSFXVolume(1f*GameClass.sfxVolume/5f);
        FMODIntegration.SetMusicVolume(1f*GameClass.musicVolume/5f);
    }
    
    #endregion ConfirmOptions UI Buttons
    
    #region StaffAndUtility methods
    
    /// <summary>
    /// Focuses the default button of the panel named by m_menuStatus: No on the confirm dialogs,
    /// cancel on the start confirmation, and a fixed first control on the other panels. Statuses
    /// without a case, such as chooseCar, leave focus as it is.
    /// </summary>
    public virtual void ResetSelection()
    {
        switch(m_menuStatus)
        {
            case MenuStatus.startXbox:
                eventSys.SetSelectedGameObject(ConfirmStart_cancelButtonText.transform.parent.gameObject);
                break;
            case MenuStatus.confirmerase:
                eventSys.SetSelectedGameObject(ConfirmErase_noButtonText.transform.parent.gameObject);
                break;
            case MenuStatus.confirmexit:
                eventSys.SetSelectedGameObject(ConfirmExit_noButtonText.transform.parent.gameObject);
                break;
            case MenuStatus.credits:
                eventSys.SetSelectedGameObject(Credits_mainMenuButtonText.transform.parent.gameObject);
                break;
            case MenuStatus.extra:
                eventSys.SetSelectedGameObject(Extra_blackWhiteButtonText.transform.parent.gameObject);
                break;
            case MenuStatus.howtoplay:
                eventSys.SetSelectedGameObject(HowToPlay_pageButtonText.transform.parent.gameObject);
                break;
            case MenuStatus.mainmenu:
                eventSys.SetSelectedGameObject(MainMenu_newGameButtonText.transform.parent.gameObject);
                break;
            case MenuStatus.options:
                eventSys.SetSelectedGameObject(Options_languageButtonText.transform.parent.gameObject);
                break;
            case MenuStatus.startgame:
                eventSys.SetSelectedGameObject(StartGame_chooseCarButtonText.transform.parent.gameObject);
                break;
        }
    }

    public virtual void TypeTutorial (int line)
    {
        StartGame_dialogueTutorial.text = "";
        string tutString = textManager.GetText("CAR_COLOR_" + (line+1));
        
        if(line == 0)
        {
            string strU = "Up Arrow";
            string strD = "Down Arrow";
            
            if(platformName != "KEYBOARD")
            {
                strU = "<sprite name=\"" + platformName + "_Right\">";
                strD = "<sprite name=\"" + platformName + "_Square\">";
                
                tutString = textManager.GetText("CAR_COLOR_" + (line+1) + "_CONSOLE");
            }
            
            tutString = tutString.Replace("[XXX]", strU).Replace("[YYY]", strD);
        }
        
        // With big text, a line break goes after the first space found within the last 19
        // characters. For a 50-character hint the search starts at 31, and a space at 35 puts the
        // break at 36. If no space is found, -1 + 1 puts the break at the very start.
        if(GameClass.textSize == 1)
        {
            // Add a new line
            tutString = tutString.Insert(tutString.IndexOf(" ",tutString.Length-19)+1, "\n");
        }
        
        StartGame_dialogueTutorial.text = tutString;
    }
    
    /// <summary>
    /// Continue hides the dialog and starts loading; cancel returns to the start-game panel.
    /// </summary>
    public virtual void ConfirmStart_ConfirmButton(bool choice)
    {
        if (choice)
        {
            hideCanvas(ConfirmStart_canvasGroup);
            StartCoroutine(LoadGame());
        }
        else
        {
            m_menuStatus = MenuStatus.startgame;
            switchCanvas(ConfirmStart_canvasGroup, StartGame_canvasGroup);
        }
    }
    
    #endregion StaffAndUtility methods
}
