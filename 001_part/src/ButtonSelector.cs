/*
 * Keeps a button's label the same colour as the button's tint, at full opacity. For move buttons
 * it also wraps the label in arrows while the button is selected and strips them when the
 * selection leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

[System.Serializable]
public class ButtonSelector : MonoBehaviour
{
	public bool moveButton; 
	
	TextMeshProUGUI text;
	Text uiText;
	CanvasRenderer canvasRenderer;
	HorizontalLayoutGroup horizontalLayoutGroup;
	string oldText = "";
	int startingPadding = 0;

	// Start is called before the first frame update
	public virtual void Start ()
	{
		text = (TextMeshProUGUI)GetComponentInChildren(typeof(TextMeshProUGUI));
		if(text == null)
		{
			uiText = (Text)GetComponentInChildren(typeof(Text));
		}
		// The renderer of the button's target graphic carries the tint of its current state, which
		// Update copies to the label.
		canvasRenderer = ((Button)GetComponent(typeof(Button))).targetGraphic.canvasRenderer;
		horizontalLayoutGroup = (HorizontalLayoutGroup)GetComponentInChildren(typeof(HorizontalLayoutGroup));
		
		if(horizontalLayoutGroup != null)
		{
			startingPadding = horizontalLayoutGroup.padding.left;
		}
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		Color tmpColor = canvasRenderer.GetColor();
		// The tint's alpha is overridden, so only the colour follows the button state and the
		// label never fades.
		tmpColor.a = 1.0f;
		if(text != null)
		{
			text.color = tmpColor;
		}
		else
		{
			uiText.color = tmpColor;
		}
		
		if(moveButton && text.text.Length > 0) // Add arrows to move buttons
		{
			// Add two arrows if selected
			if(EventSystem.current.currentSelectedGameObject == gameObject)
			{
				// The leading arrow marks text that is already wrapped, so the arrows are added
				// only once per selection rather than every frame.
				if(text.text[0] != '<') // Only if the button was not selected before
				{
					oldText = text.text;
					text.text = "<  " + text.text + "  >";
					
					if(text.alignment == TextAlignmentOptions.TopLeft ||
					text.alignment == TextAlignmentOptions.Left ||
					text.alignment == TextAlignmentOptions.BottomLeft ||
					text.alignment == TextAlignmentOptions.BaselineLeft||
					text.alignment == TextAlignmentOptions.MidlineLeft	)
					{
						// For left-aligned labels the left padding is dropped while the arrows
						// show, and it is restored on deselect.
						if(horizontalLayoutGroup != null)
							horizontalLayoutGroup.padding.left = 0;
					}
				}
			}
			else // Restore text
			{
				// oldText is set on the first wrap, so before any selection nothing is stripped.
				if(oldText.Length > 0)
				{
					text.text = text.text.Replace("<  ", "").Replace("  >", "");
					if(horizontalLayoutGroup != null)
						horizontalLayoutGroup.padding.left = startingPadding;
				}
			}
		}
	}
}
