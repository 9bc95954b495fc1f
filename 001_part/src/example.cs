/*
 * Shows a small IMGUI panel for trying WikiLoader: a text field for the article title, a button
 * that cycles through six locales, and buttons that request the full extract or only its first
 * line. Results are appended to a label until cleared. Start first loads saved data through a
 * SaveManager.
 */
using UnityEngine;
using LanleLia.Save;

public class example : MonoBehaviour {
	private string wiki_request_key = "";
	private string[] locale = new string[] {"en", "it", "fr", "es", "de", "ru"};
	private int locale_index = 0;
	private string label_text = "";

	private void Start() {
		// Expects a scene object named "LanleLiaManager" carrying a SaveManager.
		LanleLia.Save.SaveManager saveManager = (LanleLia.Save.SaveManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(LanleLia.Save.SaveManager));
		saveManager.Load();
	}

	private void OnGUI() {
		wiki_request_key = GUI.TextField(new Rect(10, 10, 150, 20), wiki_request_key);
		
		// The locale button shows the current code and wraps back to "en" after "ru".
		if (GUI.Button(new Rect(160, 10, 40, 20), locale[locale_index])) {
			locale_index++;
			if (locale_index >= locale.Length) {
				locale_index = 0;
			}
		}
		
		if (GUI.Button(new Rect(10, 40, 190, 100), "load data")) {
			// Requests are skipped while WikiLoader is busy, since it keeps one callback at a
			// time.
			if (!WikiLoader.instance.IsBusy) {
				label_text += "\n\nSearching for \"" + wiki_request_key + "\" in " + locale[locale_index] + " locale :\n\n";
				WikiLoader.instance.getWikiInfo(wiki_request_key, locale[locale_index], wikiInfoDelegate);
			}
		}

		if (GUI.Button(new Rect(10, 150, 190, 100), "load first paragraph")) {
			if (!WikiLoader.instance.IsBusy) {
				label_text += "\n\nSearching for \"" + wiki_request_key + "\" in " + locale[locale_index] + " locale :\n\n";
				WikiLoader.instance.getWikiInfo(wiki_request_key, locale[locale_index], wikiInfoDelegate, 1);
			}
		}

		if (GUI.Button(new Rect(10, 660, 190, 100), "clear log")) {
			label_text = "";
		}

		GUI.Label(new Rect(210, 10, 500, 1000), label_text);
	}
	
	private void wikiInfoDelegate(string text, string url, string locale, string title) {
		label_text += text;
		Debug.Log(text);
	}
}
