using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System;
using LanleLia.Text;
using LanleLia.Save;

[System.Serializable]
public partial class Wheelspedia : MonoBehaviour
    {
    //We can keep this in a list order to update the language to match on the wikis
    private string[] WheelspediaLang = {"en", "it", "fr", "sp", "ge", "ru"};

    //Array for our changeable labels
    public List<WheelspediaEntry> Database;

    //List of unlocked entries
    public List<string> Unlocked;

    //GameObjects that need to change
    public ScrollRect titleScrollView;
    public ScrollRect definitionScrollView;
    public Transform categoriesParent;
    public GameObject buttonPrefab;

    public TextMeshProUGUI definition;
    public TextMeshProUGUI backButton;

    public GameObject popup;
    public TextMeshProUGUI popupText;

    public RectTransform titleContentRectTransform;
    RectTransform titleRectTransform;

    //Default language we are using
    int currentLanguageIndex = 2;

    //Last selected object, so we can return to that
    GameObject previousSelection;

    //The canvas used to show everything at once, in a layered manner, in front of the game
    CanvasGroup canvas;

    bool unlockAll = false;

    public Transform content;
    static Wheelspedia Instance;

    public string topic = ""; //This value from the text box can be compared against our variables to decide whether or not to unlock a new entry in the wiki
    private Delegate closeCallback;
    private string lastTopic = "";
    private object lastSelected;

    public virtual void Awake()
        {
        // Survives scene loads; only the first instance is stored in Instance, later copies still
        // run their own Awake.
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        if (Wheelspedia.Instance == null)
            {
            Wheelspedia.Instance = this;
            }
        canvas = base.GetComponent<CanvasGroup>();
        canvas.alpha = 0f;
        canvas.interactable = false;
        canvas.blocksRaycasts = false;
        content.gameObject.SetActive(false);
        if (popup != null)
            {
            popup.SetActive(false);
            }
        titleRectTransform = titleScrollView.GetComponent<RectTransform>();

        // Starts empty; unlocked entries are read later through LoadUnlockedEntries once the game
        // is loaded.
        Unlocked = new List<string>();
        LoadEntries();
		//Don't need to load unlocked entries at this point, because the game isn't loaded in this exact moment.

        //Back to Menu
        backButton.transform.parent.GetComponent<Button>().onClick.AddListener(BackToMenu);

        // Create category buttons
        for (WheelspediaEntryType type = WheelspediaEntryType.All; type < WheelspediaEntryType.Enemy; type++)
            {
			GameObject button = UnityEngine.Object.Instantiate(buttonPrefab, Vector3.zero, Quaternion.identity);
			button.transform.SetParent(categoriesParent, false);
			// The button name is the enum name, which CategoryPressed passes to FilterBy and
			// UpdateLabels uses as a text key.
			button.name = type.ToString();
			button.GetComponent<Button>().onClick.AddListener(delegate { CategoryPressed(); });
            }

        //Create definition buttons
        for (int index = 0; index < Database.Count; index++)
            {
            GameObject button = UnityEngine.Object.Instantiate(buttonPrefab, Vector3.zero, Quaternion.identity);
            button.transform.SetParent(titleScrollView.content, false);
            // The index as name is how FilterBy, UpdateLabels and TitlePressed find the entry for
            // this button.
            button.name = index + "";
            button.GetComponent<Button>().onClick.AddListener(delegate { TitlePressed(); });
            }
        }

    /// <summary>
    /// Function to add names to the wikis.
    /// </summary>
    public virtual void OnGUI()
        {
        // The debug panel only draws in development builds.
        if (Debug.isDebugBuild)
            {
            topic = GUI.TextField(new Rect(25, 175, 100, 30), topic);
            if (GUI.Button(new Rect(25, 210, 100, 20), "Add Topic"))
                {
                AddTopic(topic.ToUpper());
                }
            if (GUI.Button(new Rect(25, 250, 100, 20), "Show"))
                {
                Show(null);
                }

            if (GUI.Button(new Rect(25, 280, 100, 20), "Hide"))
                {
                BackToMenu();
                }

            if (GUI.Button(new Rect(25, 310, 100, 20), "Load"))
                {
                LoadUnlockedEntries();
                }

            if (GUI.Button(new Rect(25, 340, 100, 20), "Save"))
                {
                Save();
                }

            if (GUI.Button(new Rect(25, 370, 100, 20), "Unlock All"))
                {
                UnlockAll();
                }
            if (GUI.Button (new Rect (25, 400, 100, 20), "Change Language"))
                {
                currentLanguageIndex = (currentLanguageIndex + 1) % WheelspediaLang.Length;
                UpdateLabels ();
                }
			}
		}
    /// <summary>
    /// Hides the Wikis
    /// </summary>
    public virtual void OnEnable()
        {
        canvas.alpha = 0f;
        canvas.interactable = false;
        canvas.blocksRaycasts = false;
        content.gameObject.SetActive(false);
        }

    /// <summary>
    /// Show the Wheelspedia and call a function at the end (for saving data and/or unpausing the game).
    /// </summary>
    /// <param name="callback">Callback.</param>
    public virtual void Show(Action callback)
        {
        //Alpha 1: Fully visible. Interactable: Can talk to mouse/gamepad/touch. BlocksRaycasts: UI will maintain focus on this item.
        canvas.alpha = 1f;
        canvas.interactable = true;
        canvas.blocksRaycasts = true;
        content.gameObject.SetActive(true);

        //Get current selection (probably the Pause Menu) so we can return to it.
        previousSelection = EventSystem.current.currentSelectedGameObject;

        //Get the GameObject array index to compare to our localization index above to find the index number (instead of hardcoding it to a returning wiki player)
        string langString = TextManager.GetInstance().currLang;
        // IndexOf returns -1 when the current language is not in WheelspediaLang, and indexing
        // definitions with -1 throws. The order here must match the order of each entry's
        // definitions.
        currentLanguageIndex = Array.IndexOf(WheelspediaLang, langString);
        UpdateLabels();

        definition.text = "";

		// Always select the first category if no definitions have been unlocked
		if (lastTopic == "")
		{
			EventSystem.current.SetSelectedGameObject(categoriesParent.GetChild(0).gameObject);
		}
		else
		{
			TitlePressed();
		}
		// Stored after the selection is set; BackToMenu invokes it before hiding.
		closeCallback = callback;
        }

    /// <summary>
    /// Reset state when level is loaded
    /// </summary>
    public virtual void OnLevelWasLoaded()
        {
        // Drops the callback and the highlight of the last unlocked topic when a level loads.
        closeCallback = null;
        lastTopic = "";
        }

	// You can save the game before hiding now if needed..
	public virtual void BackToMenu()
		{
		if (closeCallback != null)
			{
			// DynamicInvoke because the field is typed as Delegate; the callback from Show takes
			// no arguments.
			closeCallback.DynamicInvoke();
			// Run once: a later hide does not repeat the close actions.
			closeCallback = null;
			}
		canvas.alpha = 0f;
		canvas.interactable = false;
		canvas.blocksRaycasts = false;

		this.content.gameObject.SetActive(false);
		// Returns focus to whatever was selected when Show was called.
		EventSystem.current.SetSelectedGameObject(previousSelection);
		}

	/// <summary>
	/// Updates the language and filters elements.
	/// </summary>
	public virtual void UpdateLabels()
		{
		//Filter 1 time.
		FilterBy("All");
		foreach (Transform categoryPanel in categoriesParent)
			{
			categoryPanel.GetComponentInChildren(typeof(TextMeshProUGUI)).GetComponent<TMP_Text>().text = TextManager.GetInstance().GetText(categoryPanel.name);
			//Change our text to the new localization (easier than looking at whether or not we are going forwards or backwards in language selection)
			if (TextManager.GetInstance().needSpecialFont())
				{
				categoryPanel.GetComponentInChildren<ChangeFont>().ChangeFontToArial();
				}
			else
				{
				categoryPanel.GetComponentInChildren<ChangeFont>().ChangeFontToNormal();
				}
			}

		foreach (Transform titlePanels in titleScrollView.content)
			{
			// Title buttons are named by their Database index in Awake, so the name parses back to
			// the entry.
			int definitionIndex = int.Parse(titlePanels.name);
			// includeInactive, as FilterBy above has hidden the locked titles.
			titlePanels.GetComponentInChildren(typeof(TextMeshProUGUI), true).GetComponent<TMP_Text>().text = GetTitle(definitionIndex);
			if (TextManager.GetInstance().needSpecialFont())
				{
				titlePanels.GetComponentInChildren<ChangeFont>(true).ChangeFontToArial();
				}
			else
				{
				titlePanels.GetComponentInChildren<ChangeFont>(true).ChangeFontToNormal();
				}
			}

		if (TextManager.GetInstance().needSpecialFont())
			{
			backButton.GetComponentInChildren<ChangeFont>().ChangeFontToArial();
			}
		else
			{
			backButton.GetComponentInChildren<ChangeFont>().ChangeFontToNormal();
			}

		backButton.text = TextManager.GetInstance().GetText("BACK_TO_MENU");
		}

    private string GetTitle(int index)
        {
        // Titles are stored URL-escaped and unescaped for display.
        string title = WWW.UnEscapeURL(Database[index].definitions[currentLanguageIndex].title);
        // A long title gets one line break after the first space at or past titleMaxLength; with
        // no such space it stays on one line.
        if(title.Length > titleMaxLength)
            {
            int breakIndex = title.IndexOf(" ", titleMaxLength);
            if(breakIndex > -1)
                {
                title = title.Insert(breakIndex+1, "\n");
                }
            }

        return title;
        }

    /// <summary>
    /// A custom category button referring to the "WheelspediaEntryType" was pressed.
    /// </summary>
    public virtual void CategoryPressed()
		{
		// The pressed button is the current selection, so its name gives the category.
		string topicLabel = EventSystem.current.currentSelectedGameObject.name;
		FilterBy(topicLabel);
		definition.text = "";
		titleScrollView.verticalNormalizedPosition = 1f;
		}

    /// <summary>
    /// A custom title button was pressed.
    /// </summary>
    public virtual void TitlePressed()
        {
        int index = 0;
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
            {
            // Non-numeric names mean the selection is not a title button, so focus goes back to
            // the first category.
            if(int.TryParse(EventSystem.current.currentSelectedGameObject.name, out index))
				{
				definition.text = Database[index].definitions[currentLanguageIndex].definition;
				definitionScrollView.verticalNormalizedPosition = 1f;
				}
			else // fall back when tapping on inactive panels or whatever
				{
				EventSystem.current.SetSelectedGameObject(categoriesParent.GetChild(0).gameObject);
				}
            }
		else
			{
			EventSystem.current.SetSelectedGameObject(categoriesParent.GetChild(0).gameObject);
			}
        }

    /// <summary>
    /// Filters the elements by type.
    /// </summary>
    /// <param name="type">Type.</param>
    public virtual void FilterBy(string type)
        {
        int index = 0;

        // Show filtered and unlocked categories
        foreach (Transform buttonPanel in this.titleScrollView.content)
            {
            index = int.Parse(buttonPanel.name);

            WheelspediaEntry entry = Database[index];

            // An entry can carry several topics; any one of them unlocked makes the entry visible.
            for (int i = 0; i < (entry.topic.Length); i++)
                {
                if (type == "All" || entry.type.ToString() == type)
					{
					if (unlockAll || Unlocked.Contains(entry.topic[i]))
						{
						if ((entry.definitions[currentLanguageIndex].title != "") && (entry.definitions[currentLanguageIndex].definition != ""))
							{
							// Selects the button of the most recently unlocked topic, so Show
							// lands on the newest entry.
							if (lastTopic == entry.topic[i])
								{
								EventSystem.current.SetSelectedGameObject(buttonPanel.gameObject);
								}
							buttonPanel.gameObject.SetActive(true);
							// One unlocked topic with a non-empty localized title and definition
							// is enough to show the button; the break skips the SetActive(false)
							// below.
							break; // future topics don't need to be turned on, since we have unlocked at least one with this title
							}
						}
					}
				// Runs for every topic that fails a check, so a button stays hidden unless some
				// topic reaches the break.
				buttonPanel.gameObject.SetActive(false);
				}
			}
        }

    /// <summary>
    /// Unlocks all definitions.
    /// </summary>
    public virtual void UnlockAll()
        {
        unlockAll = true;
        }

    /// <summary>
    /// Every frame, do we run a specific function?
    /// </summary>
    public virtual void Update()
        {
		if(Application.isEditor && Input.GetKeyDown(KeyCode.L))
			{
			currentLanguageIndex = (currentLanguageIndex + 1) % WheelspediaLang.Length;
			UpdateLabels();
			}
		if(Application.isEditor && Input.GetKeyDown(KeyCode.R))
			{
			// Stopping by name matches how StartCoroutine was called with the string name.
			StopCoroutine("ShowPopup");
			StartCoroutine("ShowPopup", UnityEngine.Random.Range(0,Database.Count));
			}
        if (Application.isEditor && Input.GetKeyDown (KeyCode.T))
            {
            AddTopic ("");
            }

		// Only while shown, so that Escape elsewhere in the menu leaves its selection (previousSelection) alone.
		if(Input.GetKeyDown(KeyCode.Escape) && canvas.interactable)
            {
            BackToMenu();
            }

        UpdateScroll();
        }

    public virtual void UpdateScroll()
        {
        if (EventSystem.current == null)
            {
            return;
            }
        GameObject current = EventSystem.current.currentSelectedGameObject;
        if (current == null)
            {
            return;
            }
        // Early out if parent isn't our list with the definitions
        if (current.transform.parent != titleContentRectTransform.transform)
            {
            return;
            }

        // Ugly hack to trigger a redraw of the text the first time a new one is selected
        if (lastSelected != current)
            {
            TitlePressed();
            }

        lastSelected = current;

        RectTransform selected = current.GetComponent<RectTransform>();

        // Selected item's local y over the content height; title buttons sit below the content's
        // top pivot, so y is negative and 1 + itemPos maps to a normalized scroll value. Example:
        // y = -300 on a 1200-high content gives itemPos -0.25 and fixedPos 0.75.
        float itemPos = selected.localPosition.y / titleContentRectTransform.rect.height;
        // Rounding to two decimals keeps the target steady between frames, so the lerp settles
        // instead of chasing tiny changes.
        float fixedPos = Mathf.Round((1 + itemPos)* 100)/100;

        // Lerp with unscaled delta time so scrolling still moves while the game is paused with
        // timeScale at zero.
        titleScrollView.normalizedPosition = Vector2.Lerp(titleScrollView.normalizedPosition, new Vector2(0, fixedPos), scrollSpeed * Time.unscaledDeltaTime);
        }

    /// <summary>
    /// Fills the Database from StreamingAssets/text/wheelspedia.json: a list of entries, each with
    /// "topic" (a list), "type" and, per language code, a "title" and a "definition". A language
    /// an entry lacks takes its English text.
    /// </summary>
    public virtual void LoadEntries()
        {
        SimpleJSON.JSONNode entries = SimpleJSON.JSON.Parse(ValroNex.ValroNexFile.ReadAllText("wheelspedia.json"));
        Database = new List<WheelspediaEntry>();
        for (int i = 0; i < entries.Count; i++)
            {
            WheelspediaEntry entry = new WheelspediaEntry();
            entry.topic = new string[entries[i]["topic"].Count];
            for (int j = 0; j < entry.topic.Length; j++)
                {
                entry.topic[j] = (string)entries[i]["topic"][j];
                }
            entry.type = (WheelspediaEntryType)Enum.Parse(typeof(WheelspediaEntryType), (string)entries[i]["type"]);
            entry.definitions = new WheelspediaDefinition[WheelspediaLang.Length];
            for (int j = 0; j < WheelspediaLang.Length; j++)
                {
                SimpleJSON.JSONNode text = entries[i][WheelspediaLang[j]];
                if (text == null)
                    {
                    text = entries[i]["en"];
                    }
                entry.definitions[j] = new WheelspediaDefinition();
                entry.definitions[j].title = (string)text["title"];
                entry.definitions[j].definition = (string)text["definition"];
                }
            Database.Add(entry);
            }
        }

    /// <summary>
    /// Loads unlocked entries from the save file.
    /// </summary>
    public virtual void LoadUnlockedEntries()
        {
        // Entries are stored as one '|' separated string; empty parts from an empty save or
        // doubled separators are skipped.
        string[] allEntries = SaveMap.GetString("Wheelspedia", "").Split('|');
        Unlocked.Clear();
        for (int i = 0; i < allEntries.Length; i++)
            {
            if (allEntries[i] != "")
                {
                Unlocked.Add(allEntries[i]);
                }
            }
        UnityEngine.Debug.Log("Loaded " + Unlocked.Count + " wiki entries.");
        }

    /// <summary>
    /// Add a topic and see if it is unlocked.
    /// </summary>
    /// <param name="newTopic">Topic.</param>
	public virtual bool AddTopic(string newTopic)
        {
		bool found = false;
        int index = 0;
		// Stops at the first entry that owns the topic; a topic listed under several entries only
		// unlocks the first.
		for (int i = 0; !found && i < Database.Count; i++)
			{
            for (int j = 0; j < (Database[i].topic.Length); j++)
                {
                if (Database[i].topic[j] == newTopic)
                    {
                    found = true;
                    index = i;
                    break;
                    }
                }
			}
        // Checks only the given topic, so an entry unlocked through another topic can add its
        // topics to Unlocked again.
        if ((found) && (!Unlocked.Contains(newTopic)))
            {
            // Unlocks every topic of the entry at once, not just the one that matched.
            for(int i = 0; i < Database[index].topic.Length; i++)
                 {
                 Unlocked.Add(Database[index].topic[i]);
                 }

			lastTopic = newTopic;

            // This Wikiopedia hack allows us to call the coroutine and subsequent Save() even if the manager GameObject is inactive
            Instance.StopCoroutine ("ShowPopup");
            // Stopping first restarts the popup, so a new unlock shows its title for the full five
            // seconds.
            Instance.StartCoroutine ("ShowPopup", index);
            Save ();
            return true;
            }
		return false;
        }

    /// <summary>
    /// After a while, hide the popup.
    /// </summary>
    /// <returns>The seconds.</returns>
    public virtual IEnumerator ShowPopup(int index)
        {
        string langString = TextManager.GetInstance().currLang;
        currentLanguageIndex = Array.IndexOf(WheelspediaLang, langString);
        // Entries with no title in the current language show no popup.
        if (Database[index].definitions[currentLanguageIndex].title != "")
            {
            // includeInactive, as the popup is hidden here.
            if (TextManager.GetInstance().needSpecialFont())
                {
                popupText.GetComponentInChildren<ChangeFont>(true).ChangeFontToArial();
                }
            else
                {
                popupText.GetComponentInChildren<ChangeFont>(true).ChangeFontToNormal();
                }
            popupText.text = WWW.UnEscapeURL(Database[index].definitions[currentLanguageIndex].title);
            popup.SetActive(true);
            // WaitForSeconds uses scaled time, so with timeScale at zero the popup stays until
            // time resumes.
            yield return new WaitForSeconds(5);
            popup.SetActive(false);
            }
        }

    /// <summary>
    /// Save this instance.
    /// </summary>
    public virtual void Save()
        {
        string fullString = "";
        // Joins with '|' in the format LoadUnlockedEntries splits; a topic containing '|' would
        // load as two.
        for (int i = 0; i < Unlocked.Count; i++)
            {
            if (i == 0)
                {
                fullString = Unlocked[i];
                }
            else
                {
                fullString = fullString + "|" + Unlocked[i];
                }
            }
        SaveMap.SetString("Wheelspedia", fullString);
        (GameObject.Find("LanleLiaManager").GetComponent(typeof(SaveManager)) as SaveManager).Save();
        }
    }
