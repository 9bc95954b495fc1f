using System.Collections.Generic;

using SimpleJSON;

using ValroNex;

using LanleLia.Save;

namespace LanleLia.Text
{
	// The game's texts by key and language, read from text/texts.json under StreamingAssets:
	// "languages" lists the languages in menu order ({"code", "name", "specialFont": 1 for a
	// script the normal font lacks}), "texts" maps each key to its text per language code and
	// "credits" holds the credits text per language code.
	public class TextManager
	{
		public const string FileName = "texts.json";
		// The save key under which the game's options store the language code.
		public const string LanguageSaveKey = "language";
		private const string DefaultLanguage = "en";
		
		private static TextManager instance;
		
		public string currLang = DefaultLanguage;
		
		private JSONNode texts;
		private JSONNode credits;
		private List<string> codes = new List<string>();
		private List<string> names = new List<string>();
		private List<bool> specialFonts = new List<bool>();
		
		// The file is read on first use; while it cannot be found every call tries again.
		public static TextManager GetInstance()
		{
			if (instance == null)
				instance = new TextManager();
			if (instance.texts == null)
				instance.Load();
			return instance;
		}
		
		private void Load()
		{
			if (!ValroNexFile.Exists(FileName))
				return;
			JSONNode root = JSON.Parse(ValroNexFile.ReadAllText(FileName));
			codes.Clear();
			names.Clear();
			specialFonts.Clear();
			JSONNode languages = root["languages"];
			for (int i = 0; languages != null && i < languages.Count; i++)
			{
				codes.Add(languages[i]["code"].Value);
				names.Add(languages[i]["name"].Value);
				specialFonts.Add(languages[i]["specialFont"] != null && languages[i]["specialFont"].AsInt != 0);
			}
			credits = root["credits"];
			texts = root["texts"];
		}
		
		// The text in the current language, else in English, else the key itself.
		public string GetText(string key)
		{
			JSONNode entry = texts == null ? null : texts[key];
			return Pick(entry) ?? key;
		}
		
		public string GetCredits()
		{
			return Pick(credits) ?? "";
		}
		
		public string[] GetSupportedLanguages()
		{
			return names.ToArray();
		}
		
		// A code that is not in the file (set by hand) counts as the first language.
		public int GetCurrentLanguageIndex()
		{
			return System.Math.Max(0, codes.IndexOf(currLang));
		}
		
		public void setLanguageByDisplayWord(string displayWord)
		{
			int index = names.IndexOf(displayWord);
			if (index >= 0)
				currLang = codes[index];
		}
		
		public bool needSpecialFont()
		{
			int index = codes.IndexOf(currLang);
			return index >= 0 && specialFonts[index];
		}
		
		public bool needSpecialFont(string displayWord)
		{
			int index = names.IndexOf(displayWord);
			return index >= 0 && specialFonts[index];
		}
		
		// Called once a save has been loaded: takes the language the options stored, if the file
		// knows it, else English.
		public void FindLanguage()
		{
			string code = SaveMap.GetString(LanguageSaveKey, DefaultLanguage);
			currLang = codes.Contains(code) ? code : DefaultLanguage;
		}
		
		private string Pick(JSONNode byLanguage)
		{
			if (byLanguage == null)
				return null;
			JSONNode text = currLang == null ? null : byLanguage[currLang];
			if (text == null)
				text = byLanguage[DefaultLanguage];
			return text == null ? null : text.Value;
		}
	}
}
