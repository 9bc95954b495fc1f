/*
 * Fetches a Wikipedia article extract as plain text for a locale and hands it to a caller's
 * callback. getWikiInfo stores the callback, locale and paragraph limit in fields, builds a
 * MediaWiki query URL and passes it to the GetURL component; the response comes back through
 * getUrlDelegate into parseWikiData, which takes the first page's HTML extract, optionally cuts it
 * at a section heading, strips tags and trims it to the paragraph limit in returnWikiInfo. Because
 * that state sits in single fields, isBusy is set at the start and cleared only after the callback
 * runs, and callers check IsBusy before starting another request.
 */
using UnityEngine;
using SimpleJSON;

[RequireComponent(typeof(GetURL))]
public class WikiLoader : MonoBehaviour {
	public delegate void WikiInfoDelegate(string info, string url, string locale, string title);

	private static WikiLoader mInstance;
	
	private string currentLocale;
	private WikiInfoDelegate wikiInfoDelegate;
	private GetURL _loader;
	private int _paragraphCount;

	/// <summary>
	/// Uses an existing WikiLoader in the scene or creates one; RequireComponent makes AddComponent
	/// also add the GetURL it depends on.
	/// </summary>
	public static WikiLoader instance {
		get {
			if (mInstance == null) {
				mInstance = FindObjectOfType(typeof(WikiLoader)) as WikiLoader;
				if (mInstance == null) {
					mInstance = new GameObject("_WikiLoader").AddComponent<WikiLoader>();
				}
			}
			return mInstance;
		}
	}

	private bool isBusy;
	public bool IsBusy {
		get { return isBusy; }
	}
	
	public void getWikiInfo(string text, string locale, WikiInfoDelegate infoDelegate, int paragraphCount = int.MaxValue, string originalUrl = "", string title = "") {
		isBusy = true;
		if (!_loader) _loader = GetComponent<GetURL>();
		wikiInfoDelegate = infoDelegate;
		currentLocale = locale;
		_paragraphCount = paragraphCount;
		loadData(text, originalUrl, title);
	}
	
	/// <summary>
	/// Example: locale "en" and text "Rome" yield the en subdomain query ending in
	/// titles=Rome&amp;exintro=, which asks only for the intro. Text "Rome#Early_history" skips
	/// exintro and sets section to "Early history".
	/// </summary>
	private void loadData(string text, string originalUrl = "", string title = "") {
		string url = "http://";
		url += currentLocale + wikiUrl + text;
		if(!text.Contains("#"))
		{
			url += "&exintro=";
			section = "";
		}
		else
		{
			section = text.Substring(text.IndexOf("#") + 1).Replace('_',' ');
		}
		_loader.getURL(url, new GetURL.GetUrlDelegate(getUrlDelegate), originalUrl, title);
	}

	private string wikiUrl = ".wikipedia.org/w/api.php?action=query&prop=extracts&format=json&redirects&titles=";
	private string extract_keyword = "extract";

	private string section = "";

	private void getUrlDelegate (WWW www, string url, string title) {
		parseWikiData(www.text, url, title);
	}

	/// <summary>
	/// Splits on newlines and keeps the first _paragraphCount lines (all of them with the default
	/// int.MaxValue); with 1 and "A\nB" the callback gets "A".
	/// </summary>
	private void returnWikiInfo(string text, string url, string title) {
		string info = "";
		string[] data = text.Split("\n"[0]);
		for (int i = 0; i < Mathf.Min(_paragraphCount, data.Length); i++) {
			info += data[i] + "\n";
		}
		
		wikiInfoDelegate(info.Trim(), url, currentLocale, title);
		isBusy = false;
	}
	
	private void parseWikiData(string text, string url, string title) {
		Debug.Log(text);
		var N = JSON.Parse(text);
		// Takes the extract of the first entry under query.pages; an empty extract sends the key
		// string wiki_parse_no_data_error to the callback instead.
		string info = N["query"]["pages"][0][extract_keyword].Value;
		if (string.IsNullOrEmpty(info)) {
			returnWikiInfo("wiki_parse_no_data_error", url, title);
			return;
		}

		if(section != "")
		{
			// Looks for the heading text between tags; the cut starts at the '<' right after it,
			// e.g. ">Early history</h2><p>.." becomes "</h2><p>..", so clearText then finds the
			// section's first paragraph.
			int start_i = info.IndexOf(">" + section + "<");
			if(start_i > 0)
			{
				info = info.Substring(start_i + section.Length+1);
			}
		}

		returnWikiInfo(clearText(info), url, title);
	}

	private string clearText(string text) {
		string info = text;

		string result = "";

		// Keeps everything after the first <p>; with no <p> the result stays empty. "<p>Rome is
		// <b>the</b> capital</p>" ends as "Rome is the capital".
		int index = info.IndexOf("<p>");
		if (index >= 0) {
			result = info.Substring(index + 3, info.Length - index - 3);
		}

		/* get rid of all the tags */
		result = clearTags(result);

		result = result.Trim();
		return result;
	}

	private string clearTags(string text) {
		string info = text;

		// Removes each span from a '<' to the first '>' after it; a '<' with no '>' after it is kept.
		int tag_start = info.IndexOf("<");
		string before;
		string after;
		while (tag_start >= 0) {
			int tag_end = info.IndexOf(">", tag_start);
			if (tag_end < 0) break;
			before = info.Substring(0, tag_start);
			after = info.Substring(tag_end+1, info.Length - tag_end - 1);
			info = before + after;
			tag_start = info.IndexOf("<");
		}

		return info;
	}

	private string removeExtraBrackets(string text) {
		string info = text;
		int removeFrom = 0;
		int activeBrackets = 0;
		for (int i = 0; i < info.Length; i++) {
			if (info[i] == '(') {
				activeBrackets++;
			} else if (info[i] == ')') {
				if (activeBrackets > 0) activeBrackets--; else {removeFrom = i; break;}
			}
		}
		info = info.Substring(0, removeFrom);
		return info;
	}
}
