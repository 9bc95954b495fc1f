using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

// Button manager handles the button events, like submit, or pointer enter.
// All the events are then redirected to the main script: MenuManager,
// by sending a message of what is happening in the menu.
public class ButtonManager : MonoBehaviour, IPointerClickHandler, ISubmitHandler, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IMoveHandler, ICancelHandler
{

    GameObject menuManager; // Actual script that manages the menu
    public enum ButtonType { Normal, NoClick, Move };
    public ButtonType m_controlStatus;

    EventSystem eventSys; // The event system

    bool selected;

	// Use this for initialization
	public void Start()
	{
        // Checks which scene is saved and stores the menu manager
        eventSys = EventSystem.current;
        // The menu manager is found by hierarchy depth: the grandparent in MAINMENU, the
        // great-grandparent elsewhere. Moving a button to another depth sends every message to the
        // wrong object.
        if (SceneManager.GetActiveScene().name == "MAINMENU") // Main menu hierarchy
            menuManager = transform.parent.parent.gameObject;
        else
            menuManager = transform.parent.parent.parent.gameObject;

        selected = false;
	}

	// Submit pressed, sends info
	public void OnSubmit(BaseEventData eventData)
	{
		// Options are dispatched by GameObject name, so renaming a button silently stops it
		// changing its option. Unlike OnPointerClick, this does not match the Value buttons or
		// Overscan, which has no handler in the menu manager.
		if (name.Equals("Button_Language"))
			menuManager.SendMessage("Options_LanguageMove",1);
		else if (name.Equals("Button_MusicVolume"))
			menuManager.SendMessage("Options_MusicMove",1);
		else if (name.Equals("Button_SfxVolume"))
			menuManager.SendMessage("Options_SFXMove",1);
		else if (name.Equals("Button_TextSize"))
			menuManager.SendMessage("Options_TextSizeMove",1);
		else if (name.Equals("Button_TextSpeed"))
			menuManager.SendMessage("Options_TextSpeedMove",1);
        else if (name.Equals("Button_Vsync"))
            menuManager.SendMessage("Options_VSyncMove",1);
        else if (name.Equals("Button_Quality"))
            menuManager.SendMessage("Options_QualityMove",1);
        else if (name.Equals("Button_Resolution"))
            menuManager.SendMessage("Options_ResolutionMove",1);
        else if (name.Equals("Button_FullScreen"))
            menuManager.SendMessage("Options_FullscreenMove",1);
        else if (name.Equals("Button_Vibration"))
            menuManager.SendMessage("Options_VibrationMove",1); // MorePrefs
        else if (name.Equals("Button_Page"))
            menuManager.SendMessage("HowToPlay_PageMove", 1); // How to play

        // Sound confirmation of event
        menuManager.SendMessage("Sound_ConfirmButton");
    }

    // Cancel Event
	public void OnCancel(BaseEventData eventData) // Special buttons
	{
        // From parent, which is the actual menu
        menuManager.SendMessage("OnCancelButton", this.transform.parent.gameObject.name);
    }

    // Move event in a menu (left, right, up, down)
	public void OnMove(AxisEventData eventData) 
	{
        // The raw axis data is forwarded, and the menu manager decides what the direction does.
        menuManager.SendMessage("MoveMenu", eventData);
    }

    // When the pointer of the mouse/touch or stick enters the button
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering makes this the selected object, so selection-based highlights and arrows follow
        // the pointer.
        eventSys.SetSelectedGameObject(this.gameObject);
    }
	
    // Same as submit, but for pointer clicks (with mouse or touch)
	public void OnPointerClick(PointerEventData eventData)
	{
		// Both the label button and its Value button change the same option. A name that matches
		// nothing still plays the confirm sound below. SendMessage requires a receiver by default,
		// so the menu manager needs every method named here.
		if (name.Equals("Button_Language") || name.Equals("Button_LanguageValue"))
			menuManager.SendMessage("Options_LanguageMove",1);
		else if (name.Equals("Button_MusicVolume") || name.Equals("Button_MusicVolumeValue"))
			menuManager.SendMessage("Options_MusicMove",1);
		else if (name.Equals("Button_SfxVolume") || name.Equals("Button_SfxVolumeValue"))
			menuManager.SendMessage("Options_SFXMove",1);
		else if (name.Equals("Button_TextSize") || name.Equals("Button_TextSizeValue"))
			menuManager.SendMessage("Options_TextSizeMove",1);
		else if (name.Equals("Button_TextSpeed") || name.Equals("Button_TextSpeedValue"))
			menuManager.SendMessage("Options_TextSpeedMove",1);
        else if (name.Equals("Button_Vsync") || name.Equals("Button_VsyncValue"))
            menuManager.SendMessage("Options_VSyncMove",1);
        else if (name.Equals("Button_Quality") || name.Equals("Button_QualityValue"))
            menuManager.SendMessage("Options_QualityMove",1);
        else if (name.Equals("Button_Resolution") || name.Equals("Button_ResolutionValue"))
            menuManager.SendMessage("Options_ResolutionMove",1);
        else if (name.Equals("Button_FullScreen") || name.Equals("Button_FullScreenValue"))
            menuManager.SendMessage("Options_FullscreenMove",1);
        else if (name.Equals("Button_Overscan") || name.Equals("Button_OverscanValue"))
            menuManager.SendMessage("Options_OverscanMove", 1);
        else if (name.Equals("Button_Vibration") || name.Equals("Button_VibrationValue"))
            menuManager.SendMessage("Options_VibrationMove", 1); // MorePrefs
        else if (name.Equals("Button_Page"))
            menuManager.SendMessage("HowToPlay_PageMove", 1); // How to play

        // Sound confirmation of event
        menuManager.SendMessage("Sound_ConfirmButton");
    }

	public void OnSelect(BaseEventData eventData)
    {
        selected = true;
    }

	public void OnDeselect(BaseEventData data)
    {
        selected = false;
    }

}
