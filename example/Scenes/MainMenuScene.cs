// The MAINMENU scene: the objects its scripts look up by name or are wired to.
// MainMenuManager > panel (CanvasGroup named as OnCancelButton compares) > button (Button, ButtonManager,
// ButtonSelector) > text; the kept Wheelspedia; the car picker with its display car; the event system.
using System;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Builds the main menu from code in one call to Build: the event system, the Wheelspedia and
	/// the car picker first, then a canvas with a MainMenuManager through whose fields every panel,
	/// button, label and sound is reached.
	/// </summary>
	public static class MainMenuScene
	{
		public const string Name = "MAINMENU";

		/// <summary>
		/// A single font asset, created once by the static initializer, is shared by the ChangeFont
		/// of every Label.
		/// </summary>
		static readonly TMP_FontAsset Arial = new TMP_FontAsset { name = "placeholder special font" };

		public static void Build()
		{
			// The event system gets MultiplatformInputModule as its input module, so menu
			// navigation takes both the keyboard and the pad.
			var events = Example.Build.Obj("EventSystem", null, typeof(EventSystem), typeof(MultiplatformInputModule));
			WikiBuild();
			SelectCar picker = CarPicker();

			var root = Example.Build.Ui("MainMenuManager", null, typeof(Canvas));
			var mm = root.AddComponent<MainMenuManager>();
			mm.version = "v1.0";
			mm.eventSys = events.GetComponent<EventSystem>();
			// Unlike the level, which makes one only when none exists, the menu always builds a
			// LanleLiaManager and stores it through Host.Prefab.
			mm.lanleLiaManagerPrefab = Host.Prefab(Example.Build.LanleLiaManager());
			Transform r = root.transform;

			// Background: the map the panels move, its frame, the logo and the hint line.
			mm.Background_canvasGroup = Example.Build.Group("Background", r, 1);
			Transform bg = mm.Background_canvasGroup.transform;
			mm.Background_image = Example.Build.Image("Map", bg);
			mm.Background_box = Example.Build.Image("Box", bg);
			mm.Background_logo = Example.Build.Image("Logo", bg);
			Effects.AnimateLogo(mm.Background_logo);
			Effects.AddCapture();
			mm.Background_hintLabel = Label("Hint", bg);
			mm.Background_mapCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			// Hint builds all three map hints disabled.
			mm.Extra_MapHintImage = Hint("MapHint", bg);
			mm.Extra_MapHintPS4Image = Hint("MapHintPS4", bg);
			mm.Extra_MapHintXBONEImage = Hint("MapHintXBONE", bg);
			// Both arrays have three entries, one per zoom step, paired by index; step 1, for
			// example, scales by (2, 2, 1) with bound (600, 350).
			mm.Extra_zoomValues = new[] { Vector3.one, new Vector3(2, 2, 1), new Vector3(3, 3, 1) };
			mm.Extra_zoomPositionBounds = new[] { new Vector2(200, 100), new Vector2(600, 350), new Vector2(1000, 600) };

			// Main menu
			Transform p = Panel(mm, "MainMenu", Vector3.zero, 1, out mm.MainMenu_canvasGroup);
			// Button returns the text child, so each ...ButtonText field holds the label; the
			// click handler is a method group bound to this mm.
			mm.MainMenu_newGameButtonText = Button(p, "Button_NewGame", mm.MainMenu_NewGameButton);
			mm.MainMenu_howToPlayButtonText = Button(p, "Button_HowToPlay", mm.MainMenu_HowToPlayButton);
			mm.MainMenu_creditsButtonText = Button(p, "Button_Credits", mm.MainMenu_CreditsButton);
			mm.MainMenu_optionsButtonText = Button(p, "Button_Options", mm.MainMenu_OptionsButton);
			mm.MainMenu_extraButtonText = Button(p, "Button_Extra", mm.MainMenu_ExtraButton);
			mm.MainMenu_exitButtonText = Button(p, "Button_Exit", mm.MainMenu_ExitButton);
			mm.MainMenu_exitButtonText.transform.parent.gameObject.SetActive(false); // shown by updateTexts outside the editor

			// New game: the car, the start point (a row of toggles) and Start game.
			p = Panel(mm, "StartGame", new Vector3(-300, 100, 0), 1.5f, out mm.StartGame_canvasGroup);
			mm.StartGame_chooseCarButtonText = Button(p, "Button_ChooseCar", mm.StartGame_ChooseYourCar);
			mm.StartGame_chooseCarConfirmText = Button(p, "Button_ChooseCarConfirm", mm.StartGame_ConfirmCar);
			// The confirm button is hidden through the label's parent, which is the button object
			// that Button created.
			mm.StartGame_chooseCarConfirmText.transform.parent.gameObject.SetActive(false);
			var row = Example.Build.Ui("StartFrom", p, typeof(ToggleGroup));
			mm.StartGame_StartFromToggleGroup = row.GetComponent<ToggleGroup>();
			mm.StartGame_StartFromButtonText = Label("Text", row.transform);
			// Intro alone starts on, so the group begins with one toggle set; Toggle attaches each
			// listener after setting isOn, so building never calls the handlers.
			mm.StartGame_StartFromIntroToggle = Toggle(row.transform, "Toggle_Intro", "Intro", true, mm.StartGame_StartFromIntroChanged);
			mm.StartGame_StartFromRomaToggle = Toggle(row.transform, "Toggle_Roma", "Roma", false, mm.StartGame_StartFromRomaChanged);
			mm.StartGame_StartFromCivToggle = Toggle(row.transform, "Toggle_Civitavecchia", "Civitavecchia", false, mm.StartGame_StartFromCivChanged);
			mm.StartGame_StartFromBraccianoToggle = Toggle(row.transform, "Toggle_Bracciano", "Bracciano", false, mm.StartGame_StartFromBracChanged);
			mm.StartGame_startGameButtonText = Button(p, "Button_StartGame", mm.StartGame_StartGameMove);
			mm.StartGame_mainMenuButtonText = Button(p, "Button_StartGameMainMenu", mm.StartGame_MainMenuMove);
			mm.StartGame_line = Example.Build.Ui<RawImage>("Line", p);
			var tutorial = Example.Build.Ui("Tutorial", p, typeof(Image));
			// The tutorial box is hidden; its label stays reachable through
			// StartGame_dialogueTutorial.
			tutorial.SetActive(false);
			mm.StartGame_dialogueTutorial = Label("TutorialText", tutorial.transform);
			mm.StartGame_selectCar = picker;

			// Options: each row a label button named as ButtonManager dispatches, and its value beside it.
			p = Panel(mm, "Options", new Vector3(300, -100, 0), 1.5f, out mm.Options_canvasGroup);
			// Row returns the label text and hands out the value text through the out field.
			mm.Options_languageButtonText = Row(p, "Button_Language", mm.Options_LanguageValueButton, out mm.Options_languageValueButtonText);
			mm.Options_musicVolumeButtonText = Row(p, "Button_MusicVolume", mm.Options_MusicValueButton, out mm.Options_musicVolumeValueButtonText);
			mm.Options_sfxVolumeButtonText = Row(p, "Button_SfxVolume", mm.Options_SFXValueButton, out mm.Options_sfxVolumeValueButtonText);
			// Text size and text speed pass no value handler, so their value cells get no Button
			// and change only through the label row.
			mm.Options_textSizeButtonText = Row(p, "Button_TextSize", null, out mm.Options_textSizeValueButtonText);
			mm.Options_textSpeedButtonText = Row(p, "Button_TextSpeed", null, out mm.Options_textSpeedValueButtonText);
			mm.Options_resolutionButtonText = Row(p, "Button_Resolution", mm.Options_ResolutionValueButton, out mm.Options_resolutionValueButtonText);
			mm.Options_fullscreenButtonText = Row(p, "Button_FullScreen", mm.Options_FullscreenValueButton, out mm.Options_fullscreenValueButtonText);
			mm.Options_qualityButtonText = Row(p, "Button_Quality", mm.Options_QualityValueButton, out mm.Options_qualityValueButtonText);
			mm.Options_vsyncButtonText = Row(p, "Button_Vsync", mm.Options_VSyncValueButton, out mm.Options_vsyncValueButtonText);
			mm.Options_editControlsButtonText = Button(p, "Button_EditControls", mm.Options_EditControlsButton);
			mm.Options_deleteSavesButtonText = Button(p, "Button_DeleteSaves", mm.Options_DeleteSavesButton);
			mm.Options_applyButtonText = Button(p, "Button_Apply", mm.Options_ApplyButton);
			mm.Options_mainMenuButtonText = Button(p, "Button_OptionsMainMenu", mm.Options_MainMenuButton);
			// This is an empty array, never null.
			mm.Options_dotsToDisable = new GameObject[0];

			// How to play: three pages, each with its picture.
			p = Panel(mm, "HowToPlay", new Vector3(0, 300, 0), 2, out mm.HowToPlay_canvasGroup);
			// The page button has no click listener; move makes it a left/right button like the
			// option labels.
			mm.HowToPlay_pageButtonText = Button(p, "Button_Page", null, true);
			mm.HowToPlay_mainMenuButtonText = Button(p, "Button_HowToPlayMainMenu", mm.HowToPlay_MainMenuButton);
			mm.HowToPlay_images = new RawImage[3];
			for (int i = 0; i < 3; i++)
				mm.HowToPlay_images[i] = Example.Build.Ui<RawImage>("Page" + (i + 1), p);
			mm.HowToPlay_instructionTitleText = Label("InstructionTitle", p);
			mm.HowToPlay_instructionText = Label("Instruction", p);

			// Credits sits opposite HowToPlay on the map, at y -300 against 300, with the same
			// scale of 2.
			p = Panel(mm, "Credits", new Vector3(0, -300, 0), 2, out mm.Credits_canvasGroup);
			mm.Credits_mainMenuButtonText = Button(p, "Button_CreditsMainMenu", mm.Credits_MainMenuButton);
			mm.Credits_scrollRect = Example.Build.Ui<ScrollRect>("CreditsScroll", p);
			// The content is a child of the scroll rect and the credits text a child of the
			// content, so the text scrolls.
			mm.Credits_scrollRect.content = Example.Build.Ui<RectTransform>("CreditsContent", mm.Credits_scrollRect.transform);
			mm.Credits_creditsText = Label("CreditsText", mm.Credits_scrollRect.content);
			mm.Credits_versionText = Label("Version", p);

			p = Panel(mm, "ConfirmExit", Vector3.zero, 1, out mm.ConfirmExit_canvasGroup);
			mm.ConfirmExit_explanationText = Label("Explanation", p);
			// Both buttons share ConfirmExit_ConfirmButton; the lambdas capture mm and pass false
			// for No and true for Yes.
			mm.ConfirmExit_noButtonText = Button(p, "Button_ExitNo", () => mm.ConfirmExit_ConfirmButton(false));
			mm.ConfirmExit_yesButtonText = Button(p, "Button_ExitYes", () => mm.ConfirmExit_ConfirmButton(true));

			// ConfirmErase uses Options' map position and scale, as ConfirmExit uses MainMenu's.
			p = Panel(mm, "ConfirmErase", new Vector3(300, -100, 0), 1.5f, out mm.ConfirmErase_canvasGroup);
			mm.ConfirmErase_explanationText = Label("Explanation", p);
			mm.ConfirmErase_noButtonText = Button(p, "Button_EraseNo", () => mm.ConfirmErase_ConfirmButton(false));
			mm.ConfirmErase_yesButtonText = Button(p, "Button_EraseYes", () => mm.ConfirmErase_ConfirmButton(true));

			p = Panel(mm, "Extra", new Vector3(-300, -100, 0), 1.5f, out mm.Extra_canvasGroup);
			mm.Extra_blackWhiteButtonText = Button(p, "Button_BlackWhite", mm.Extra_BlackWhiteMode);
			mm.Extra_1978ButtonText = Button(p, "Button_1978", mm.Extra_1978Mode);
			mm.Extra_MapButtonText = Button(p, "Button_Map", mm.Extra_MapMode);
			mm.Extra_ScenicModeButtonText = Button(p, "Button_ScenicMode", mm.Extra_ScenicMode);
			mm.Extra_Wheelspedia = Button(p, "Button_Wheelspedia", mm.Extra_WheelspediaOpen);
			mm.Extra_Wheelspedia.text = "Wheelspedia";
			mm.Extra_mainMenuButtonText = Button(p, "Button_ExtraMainMenu", mm.Extra_MainMenuButton);

			// The console sign-in prompt (kept by the scene on every platform).
			mm.ConfirmStart_canvasGroup = Example.Build.Group("ConfirmStart", r);
			p = mm.ConfirmStart_canvasGroup.transform;
			mm.ConfirmStart_explanationText = Label("Explanation", p);
			mm.ConfirmStart_cancelButtonText = Button(p, "Button_StartCancel", () => mm.ConfirmStart_ConfirmButton(false));
			mm.ConfirmStart_continueButtonText = Button(p, "Button_StartContinue", () => mm.ConfirmStart_ConfirmButton(true));

			// The postcard of the start point, faded in while the level loads.
			mm.Postcard_canvasGroup = Example.Build.Group("Postcard", r);
			// There is one postcard per start point other than Intro, matching the Roma,
			// Civitavecchia and Bracciano toggles.
			mm.Postcard_Roma = Example.Build.Image("Postcard_Roma", mm.Postcard_canvasGroup.transform).gameObject;
			mm.Postcard_Civitavecchia = Example.Build.Image("Postcard_Civitavecchia", mm.Postcard_canvasGroup.transform).gameObject;
			mm.Postcard_Bracciano = Example.Build.Image("Postcard_Bracciano", mm.Postcard_canvasGroup.transform).gameObject;

			var sounds = Example.Build.Obj("Sounds", r).transform;
			mm.Sound_changeSelection = Example.Build.Emitter("ChangeSelection", sounds, "event:/UI/change_selection");
			mm.Sound_confirm = Example.Build.Emitter("Confirm", sounds, "event:/UI/confirm");
			mm.Sound_carColor = Example.Build.Emitter("CarColor", sounds, "event:/UI/car_color");
			mm.Sound_carChange = Example.Build.Emitter("CarChange", sounds, "event:/UI/car_change");
			mm.Sound_typePlayer = Example.Build.Emitter("TypePlayer", sounds, "event:/UI/type_player");
			mm.Sound_backgroundMusic = Example.Build.Emitter("Music", sounds, "event:/Music/main_menu");
			mm.Sound_musicStartsAt = 4000;
		}

		static Transform Panel(MainMenuManager mm, string name, Vector3 mapPos, float mapScale, out CanvasGroup group)
		{
			// Only the panel named exactly "MainMenu" passes 1 as Group's third argument; the rest
			// pass 0. Every panel is parented to the manager's object and carries a map position
			// and a uniform scale with z kept at 1; a scale of 1.5, for example, gives (1.5, 1.5,
			// 1).
			group = Example.Build.Group(name, mm.transform, name == "MainMenu" ? 1 : 0);
			var pos = group.gameObject.AddComponent<MenuBackgroundPosition>();
			pos.Map_Pos = mapPos;
			pos.Map_Scale = new Vector3(mapScale, mapScale, 1);
			return group.transform;
		}

		// A text the language switch can give the special font.
		static TextMeshProUGUI Label(string name, Transform parent, string text = "")
		{
			// Every label, including those inside buttons, rows and toggles, gets ChangeFont with
			// the shared font asset.
			TextMeshProUGUI label = Example.Build.Text(name, parent, text);
			label.gameObject.AddComponent<ChangeFont>().fontArial = Arial;
			return label;
		}

		static RawImage Hint(string name, Transform parent)
		{
			var image = Example.Build.Ui<RawImage>(name, parent);
			image.enabled = false;
			return image;
		}

		// A menu button over its text; move buttons show arrows while selected.
		static TextMeshProUGUI Button(Transform panel, string name, UnityAction onClick, bool move = false)
		{
			var go = Example.Build.Ui(name, panel, typeof(Image), typeof(Button), typeof(ButtonManager), typeof(ButtonSelector));
			// Buttons built with a null handler, such as the option labels and the page button,
			// get no listener.
			if (onClick != null)
				go.GetComponent<Button>().onClick.AddListener(onClick);
			if (move)
			{
				// Move buttons also get a HorizontalLayoutGroup and have moveButton set on their
				// ButtonSelector.
				go.AddComponent<HorizontalLayoutGroup>();
				go.GetComponent<ButtonSelector>().moveButton = true;
			}
			// The returned label is the button's child, and callers reach the button object
			// through its transform.parent.
			return Label("Text", go.transform);
		}

		// An option row: its label button (left/right and Return change it) and its value, which a click changes;
		// a value with a handler is a button, out of the arrows' way, whose click hands the selection back to the row.
		static TextMeshProUGUI Row(Transform panel, string name, UnityAction valueClick, out TextMeshProUGUI value)
		{
			TextMeshProUGUI label = Button(panel, name, null, true);
			// Every row has a value cell, named after the row plus "Value" and carrying a
			// ButtonManager, whether or not it has a click handler.
			var cell = Example.Build.Ui(name + "Value", panel, typeof(ButtonManager));
			if (valueClick != null)
			{
				var button = cell.AddComponent<Button>();
				button.navigation = new Navigation { mode = Navigation.Mode.None };
				button.onClick.AddListener(valueClick);
			}
			value = Label("Text", cell.transform);
			return label;
		}

		static Toggle Toggle(Transform row, string name, string text, bool on, UnityAction<bool> changed)
		{
			// The group is set before isOn and the listener is added after it, so the initial
			// state never reaches the handler.
			var toggle = Example.Build.Ui(name, row, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
			Label("Text", toggle.transform, text);
			toggle.group = row.GetComponent<ToggleGroup>();
			toggle.isOn = on;
			toggle.onValueChanged.AddListener(changed);
			return toggle;
		}

		// The picker and the display car: every CARS entry with a placeholder body and three colours.
		static SelectCar CarPicker()
		{
			// The display car is a child of the picker, set as a traffic car in selection mode
			// with autostart off.
			var picker = Example.Build.Obj("SelectCar").AddComponent<SelectCar>();
			var go = Example.Build.Obj("DisplayCar", picker.transform);
			var display = go.AddComponent<car>();
			display.trafficCar = true;
			display.selectingCar = true;
			display.autostart = false;
			Transform t = go.transform;
			display.engineSound = Example.Build.Emitter("Engine", t, "");
			display.engineTrafficSound = Example.Build.Emitter("EngineTraffic", t, "");
			display.startSound = Example.Build.Emitter("Start", t, "");
			display.stopSound = Example.Build.Emitter("Stop", t, "");
			display.doorSound = Example.Build.Emitter("Door", t, "");
			display.breaksSound = Example.Build.Emitter("Breaks", t, "event:/Cars/breaks");
			display.hornSound = Example.Build.Emitter("Horn", t, "event:/Cars/horn");
			display.crashSound = Example.Build.Emitter("Crash", t, "event:/Cars/crash");
			display.crashCarSound = Example.Build.Emitter("CrashCar", t, "event:/Cars/crash_car");
			display.sirenSound = Example.Build.Emitter("Siren", t, "event:/Cars/siren");
			display.dust = Example.Build.Obj("Dust", t, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			display.kineticLines = Example.Build.Obj("KineticLines", t, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			display.carLights = Example.Build.Obj("Lights", t, typeof(Light)).GetComponent<Light>();
			// Builds one property set per CARS value, in the enum's order.
			display.carsProperties = Array.ConvertAll((CARS[])Enum.GetValues(typeof(CARS)), CarProperties);
			picker.displayCar = display;
			return picker;
		}

		static CARPROPERTIES CarProperties(CARS name)
		{
			// Each car gets its own body object made into a prefab, with a box collider whose
			// centre at y 0.65 is half its 1.3 height so its bottom rests at y 0, a renderer with
			// paint and glass materials, and two front wheels.
			var body = Host.Prefab(new GameObject("Body_" + name));
			var part = Example.Build.Obj("Body", body.transform, typeof(BoxCollider), typeof(MeshRenderer));
			part.GetComponent<BoxCollider>().size = new Vector3(1.6f, 1.3f, 3.6f);
			part.GetComponent<BoxCollider>().center = new Vector3(0, 0.65f, 0);
			part.GetComponent<MeshRenderer>().sharedMaterials = new[] { Example.Build.Material(name + " paint"), Example.Build.Material(name + " glass") };
			var wheels = new[] { Example.Build.Obj("WheelFL", body.transform).transform, Example.Build.Obj("WheelFR", body.transform).transform };
			// Sound types cycle with the enum value mod 4, so value 5, for example, gets type 1;
			// alternateMaterialIndex 0 points at the paint material.
			return new CARPROPERTIES
			{
				elementName = name.ToString(),
				carName = name,
				carBody = body,
				carCollider = part.GetComponent<BoxCollider>(),
				alternateMaterialIndex = new[] { 0 },
				carColors = new[] { Color.red, new Color(0.2f, 0.4f, 0.9f), new Color(0.95f, 0.9f, 0.7f) },
				frontWheels = wheels,
				carSoundType = (CarSoundType)((int)name % 4),
			};
		}

		// The kept encyclopedia: categories, titles, definition, back button and the popup shown when play unlocks an entry.
		static void WikiBuild()
		{
			// The encyclopedia has its own canvas with a CanvasGroup on its root.
			var root = Example.Build.Ui("Wheelspedia", null, typeof(Canvas), typeof(CanvasGroup));
			var wiki = root.AddComponent<Wheelspedia>();
			Transform content = wiki.content = Example.Build.Ui("Content", root.transform).transform;
			wiki.categoriesParent = Example.Build.Ui("Categories", content, typeof(VerticalLayoutGroup)).transform;
			wiki.titleScrollView = Example.Build.Ui<ScrollRect>("Titles", content);
			// The chained assignment stores the same RectTransform as the scroll view's content
			// and in titleContentRectTransform.
			wiki.titleScrollView.content = wiki.titleContentRectTransform = Example.Build.Ui<RectTransform>("TitleContent", wiki.titleScrollView.transform);
			wiki.definitionScrollView = Example.Build.Ui<ScrollRect>("Definition", content);
			wiki.definitionScrollView.content = Example.Build.Ui<RectTransform>("DefinitionContent", wiki.definitionScrollView.transform);
			wiki.definition = Label("DefinitionText", wiki.definitionScrollView.content);
			wiki.backButton = Label("Text", Example.Build.Ui("Button_Back", content, typeof(Image), typeof(Button)).transform);
			var popup = Example.Build.Ui("Popup", root.transform, typeof(Image), typeof(CanvasGroup));
			// ignoreParentGroups stops the root CanvasGroup's alpha, interactable and raycast
			// settings from applying to the popup.
			popup.GetComponent<CanvasGroup>().ignoreParentGroups = true;
			wiki.popup = popup;
			wiki.popupText = Label("PopupText", popup.transform);
			// The WikiButton template becomes a prefab, and its label child is added before it is
			// stored.
			var button = Host.Prefab(Example.Build.Ui("WikiButton", null, typeof(Image), typeof(Button)));
			Label("Text", button.transform);
			wiki.buttonPrefab = button;
		}
	}
}
