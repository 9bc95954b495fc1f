using UnityEngine;
using TMPro;

[System.Serializable]
public class ChangeFont : MonoBehaviour
{
	public TMP_FontAsset fontArial; // Font that changes the actual menu
	TMP_FontAsset fontNormal;
	
	TextMeshProUGUI text;

	// Start is called before the first frame update
	public virtual void Start()
	{
		Initialize();
	}
	
	void Initialize()
	{
		// Lazy initialization lets the font switches work even before Start. fontNormal is
		// captured only once, so it keeps the original font.
		if(text == null)
		{
			text = (TextMeshProUGUI)GetComponent(typeof(TextMeshProUGUI));

			fontNormal = text.font;
		}
	}
	
	public virtual void ChangeFontToArial()
	{
		Initialize();
		
		text.font = fontArial;
	}

	public virtual void ChangeFontToNormal()
	{
		Initialize();
		
		text.font = fontNormal;
	}
}
