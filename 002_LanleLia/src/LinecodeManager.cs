/*
 * Loads dialogue lines for every scene from a JSON file into per-scene tables keyed by linecode,
 * then answers queries on the current scene: the text in the current language, up to three
 * response choices for a character, a comment from another character, and topic checks. Topics
 * live in the TopicManager. A line is offered only while its prerequisite topics are set and none
 * of its antirequisite topics are, and playing a line sets its own topics, so each choice changes
 * what can come next. Awake must load the data before any query, and LoadLinecodes then selects
 * scene S1.
 */
using System;
using System.Collections.Generic;
using Rewired;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Linq;
using SimpleJSON;
using ValroNex;

public class LinecodeManager : MonoBehaviour
{
	/// <summary>
	/// Filled from m_sJSONContent in Start; WriteToExternalFile writes this text to disk when the
	/// data file is missing.
	/// </summary>
	private string m_DialogJSON;

	/// <summary>
	/// Topic name that marks filler lines; GetResponseLinecodes and GetCommentLinecode draw lines
	/// that set it to fill empty slots.
	/// </summary>
	public String m_sBufferTopic = "buffer";
	
	public TopicManager m_gTopicManager;

	/// <summary>
	/// Raw JSON text read in Awake and parsed by LoadLinecodes.
	/// </summary>
	private string m_sJSONContent;

	string m_sCurrentScene;

	/// <summary>
	/// Language code copied from the TextManager instance; GetLineByLinecode switches on it.
	/// </summary>
	string currentLanguage = "en";

	private bool m_bSetUseChrisLines;

	/// <summary>
	/// The active scene's table. It is the same dictionary object held in m_aLinecodesByScene, so
	/// played flags set here persist when the scene is left and revisited. It stays the
	/// constructor's empty table until a scene is selected.
	/// </summary>
	Dictionary<string, LinecodeManager.LineEntry> m_aCurrentLinecodes;

	/// <summary>
	/// Scene key (S0, S1, ...) to that scene's linecode table.
	/// </summary>
	Dictionary<string, Dictionary<string, LinecodeManager.LineEntry>> m_aLinecodesByScene;

	public LinecodeManager()
	{
		this.m_aCurrentLinecodes = new Dictionary<string, LinecodeManager.LineEntry>();
		this.m_aLinecodesByScene = new Dictionary<string, Dictionary<string, LinecodeManager.LineEntry>>();
	}

	/// <summary>
	/// Switches only if the scene key was loaded; an unknown key keeps the previous scene. The
	/// language is refreshed either way, and the return value says whether the switch happened.
	/// </summary>
	public bool SetCurrentScene(string sceneCode)
	{
		Dictionary<string, LinecodeManager.LineEntry> sceneLines;
		bool found = this.m_aLinecodesByScene.TryGetValue(sceneCode, out sceneLines);
		if (found)
		{
			this.m_sCurrentScene = sceneCode;
			this.m_aCurrentLinecodes = sceneLines;
		}
		this.currentLanguage = LanleLia.Text.TextManager.GetInstance().currLang;
		return found;
	}

	public void UpdateLanguage()
	{
		this.currentLanguage = LanleLia.Text.TextManager.GetInstance().currLang;
	}

	public string GetCurrentScene()
	{
		return this.m_sCurrentScene;
	}

	/// <summary>
	/// False for unknown linecodes as well as for lines that are not silent.
	/// </summary>
	public bool IsLinecodeSilence(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		return this.GetLineEntryByLinecode(sLinecode, out LineEntry) && this.IsSilence(LineEntry);
	}

	public bool IsLinecodeThrowaway(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		return this.GetLineEntryByLinecode(sLinecode, out LineEntry) && this.IsThrowaway(LineEntry);
	}

	/// <summary>
	/// Unknown linecodes and language codes other than the six below give an empty string. A known
	/// linecode with no text for the language gives null, because LoadLinecodes fills a translation
	/// only when the JSON has it.
	/// </summary>
	public string GetLineByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry))
		{
			switch (currentLanguage)
			{
				case "en":
					// English uses the override text when that flag is on and this entry has it,
					// and the plain line otherwise.
					if (m_bSetUseChrisLines && LineEntry.sLineEnglishChris != null)
						return LineEntry.sLineEnglishChris;
					else
						return LineEntry.sLineEnglishOld;
				case "it":
					return LineEntry.sLineItalian;
				case "fr":
					return LineEntry.sLineFrench;
				case "sp":
					return LineEntry.sLineSpanish;
				case "ru":
					return LineEntry.sLineRussian;
				case "ge":
					return LineEntry.sLineGerman;
			}
		}
		return "";
	}

	/// <summary>
	/// Lower values are picked first by GetRandomizedPotentials; an unknown linecode gives the
	/// fixed value 80085.
	/// </summary>
	public int GetPriorityByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry))
		{
			return LineEntry.priority;
		}
		return 80085;
	}

	public string GetExpressionByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry))
		{
			return LineEntry.sExpression;
		}
		return null;
	}

	public string GetCharacterByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry))
		{
			return LineEntry.sCharacter;
		}
		return null;
	}

	/// <summary>
	/// Searches this character's currently allowed lines with no conversation limit, in the order
	/// Shuffle leaves them, and returns the first whose topics include sTopic exactly
	/// (case-sensitive). Repeated calls can return different lines. Returns an empty string when
	/// none match.
	/// </summary>
	public string GetLinecodeThatSetsTopicByCharacter(string sCharacter, string sTopic)
	{
		List<LinecodeManager.LineEntry> candidates = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesByCharacter(sCharacter, "", out candidates);
		if (candidates.Count > 0)
		{
			candidates.Shuffle<LinecodeManager.LineEntry>();
			foreach (LinecodeManager.LineEntry LineEntry in candidates)
			{
				if (LineEntry.aSetTopicList != null && LineEntry.aSetTopicList.Count > 0)
				{
					foreach (KeyValuePair<string, bool> keyValuePair in LineEntry.aSetTopicList)
					{
						if (keyValuePair.Key.Equals(sTopic))
						{
							return LineEntry.sLinecode;
						}
					}
				}
			}
		}
		return "";
	}

	/// <summary>
	/// Same search as GetLinecodeThatSetsTopicByCharacter, but over the allowed lines of every
	/// other character.
	/// </summary>
	public string GetLinecodeThatSetsTopicNOTByCharacter(string sCharacter, string sTopic)
	{
		List<LinecodeManager.LineEntry> candidates = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesNOTByCharacter(sCharacter, "", out candidates);
		if (candidates.Count > 0)
		{
			candidates.Shuffle<LinecodeManager.LineEntry>();
			foreach (LinecodeManager.LineEntry LineEntry in candidates)
			{
				if (LineEntry.aSetTopicList != null && LineEntry.aSetTopicList.Count > 0)
				{
					foreach (KeyValuePair<string, bool> keyValuePair in LineEntry.aSetTopicList)
					{
						if (keyValuePair.Key.Equals(sTopic))
						{
							return LineEntry.sLinecode;
						}
					}
				}
			}
		}
		return "";
	}

	/// <summary>
	/// Builds up to three choices for the character. Allowed lines are sorted by priority and the
	/// lowest values are taken first. Filler lines that set the buffer topic fill any missing
	/// slots, and a silent or negative-priority line is moved to the middle slot. Unfilled slots
	/// stay null, and every slot is null when there are no candidates.
	/// </summary>
	public string[] GetResponseLinecodes(string sCharacter, string sLimitConversationToTopic)
	{
		List<LinecodeManager.LineEntry> candidates = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesByCharacter(sCharacter, sLimitConversationToTopic, out candidates);
		bool topUpWithBuffer = true;
		// Without a topic limit, fewer than three candidates means no filler is added; with a
		// limit, filler always tops up.
		if (sLimitConversationToTopic == null || sLimitConversationToTopic.Equals(""))
		{
			if (candidates.Count < 3)
			{
				topUpWithBuffer = false;
			}
		}
		string[] responses = new string[3];
		List<LinecodeManager.LineEntry> picked;
		if (this.GetRandomizedPotentials(ref candidates, 3, out picked))
		{
			// Bounds the filler search to five attempts. After that an error is logged and the
			// remaining slots stay short.
			int triesLeft = 4;
			while (picked.Count < 3 & topUpWithBuffer)
			{
				string bufferLinecode = this.GetLinecodeThatSetsTopicByCharacter(sCharacter, m_sBufferTopic);
				if (bufferLinecode != "")
				{
					LinecodeManager.LineEntry LineEntry;
					this.GetLineEntryByLinecode(bufferLinecode, out LineEntry);
					picked.Add(LineEntry);
				}
				triesLeft--;
				if (triesLeft < 0)
				{
					Debug.LogError("buffer topic " + m_sBufferTopic + " not found for character " + sCharacter + " scene " + m_sCurrentScene);
					break;
				}
			}
			int slot = 0;
			// Remembers the last silent or negative-priority entry. Example: picked priorities 0,
			// 3, -1 give silentSlot 2, so slots 1 and 2 swap and the -1 line sits in the middle.
			int silentSlot = -1;
			foreach (LinecodeManager.LineEntry lineEntry in picked)
			{
				if (this.IsSilence(lineEntry) || lineEntry.priority < 0)
				{
					silentSlot = slot;
				}
				responses[slot] = lineEntry.sLinecode;
				slot++;
			}
			if (silentSlot > -1 && silentSlot != 1)
			{
				string held = responses[1];
				responses[1] = responses[silentSlot];
				responses[silentSlot] = held;
			}
		}
		return responses;
	}

	/// <summary>
	/// Picks one allowed line from any other character within the topic limit, favouring the lowest
	/// priority value. It applies that line's topics and marks it played before returning its
	/// linecode, and returns an empty string when nothing qualifies.
	/// </summary>
	public string GetCommentLinecode(string sCharacter, string sLimitConversationToTopic)
	{
		List<LinecodeManager.LineEntry> candidates = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesNOTByCharacter(sCharacter, sLimitConversationToTopic, out candidates);
		List<LinecodeManager.LineEntry> picked;
		// GetRandomizedPotentials returns at least one entry whenever the candidates is non-empty, so
		// the buffer fallback below never runs and picked[0] is set.
		if (candidates.Count > 0 && this.GetRandomizedPotentials(ref candidates, 1, out picked))
		{
			if (picked.Count < 1)
			{
				string bufferLinecode = this.GetLinecodeThatSetsTopicNOTByCharacter(sCharacter, m_sBufferTopic);
				if (bufferLinecode != "")
				{
					LinecodeManager.LineEntry LineEntry;
					this.GetLineEntryByLinecode(bufferLinecode, out LineEntry);
					picked.Add(LineEntry);
				}
			}
			this.SetTopicsForEntry(picked[0]);
			this.SetLinePlayed(picked[0]);
			return picked[0].sLinecode;
		}
		return "";
	}

	/// <summary>
	/// Handles the chosen response. Idle is set true only for a silent line, then the entry is
	/// marked played and its topics applied. Topics are applied last, so a line that lists idle
	/// itself leaves idle true.
	/// </summary>
	public void ResponsePicked(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry))
		{
			this.m_gTopicManager.SetTopicTo("idle", this.IsSilence(LineEntry));
			this.SetLinePlayed(LineEntry);
			this.SetTopicsForEntry(LineEntry);
		}
	}

	/// <summary>
	/// True when any topic of the line, upper-cased, ends in END, so a topic such as talkEnd
	/// counts.
	/// </summary>
	public bool IsTopicEnder(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry) && LineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in LineEntry.aSetTopicList)
			{
				if (keyValuePair.Key.ToUpper().EndsWith("END"))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Matching ignores case, and the first matching topic is returned upper-cased rather than as
	/// stored.
	/// </summary>
	public string TopicContains(string sLinecode, string sContains)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry) && LineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in LineEntry.aSetTopicList)
			{
				if (keyValuePair.Key.ToUpper().Contains(sContains.ToUpper()))
				{
					return keyValuePair.Key.ToUpper();
				}
			}
		}
		return "";
	}

	public bool TopicStartsWith(string sLinecode, string sContains)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry) && LineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in LineEntry.aSetTopicList)
			{
				if (keyValuePair.Key.ToUpper().StartsWith(sContains.ToUpper()))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Case-insensitive, unlike the exact match in GetLinecodeThatSetsTopicByCharacter.
	/// </summary>
	public bool HasTopic(string sLinecode, string sTopic)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry) && LineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in LineEntry.aSetTopicList)
			{
				if (keyValuePair.Key.ToUpper() == sTopic.ToUpper())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sets the line's conversation-ending antirequisite topic to true. Every antirequisite is
	/// stored with the value true, so IsEntryAllowed then rejects each line that lists this topic,
	/// which closes that conversation. IsConversationDoneFor reads the same topic.
	/// </summary>
	public void TurnOffTopicFor(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry) && LineEntry.sConversationEndingAntirequisite != null)
		{
			this.m_gTopicManager.SetTopicTo(LineEntry.sConversationEndingAntirequisite, true);
		}
	}

	/// <summary>
	/// Setting the topic true blocks every line that lists it as an antirequisite.
	/// </summary>
	public void TurnOffTopic(string sTopic)
	{
		this.m_gTopicManager.SetTopicTo(sTopic, true);
	}

	public bool IsConversationDoneFor(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		return this.GetLineEntryByLinecode(sLinecode, out LineEntry) && LineEntry.sConversationEndingAntirequisite != null && this.m_gTopicManager.GetTopicValue(LineEntry.sConversationEndingAntirequisite, false);
	}

	public string GetConversationEnderFor(string sLinecode)
	{
		LinecodeManager.LineEntry LineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out LineEntry) && LineEntry.sConversationEndingAntirequisite != null)
		{
			return LineEntry.sConversationEndingAntirequisite;
		}
		return "";
	}

	public void SetUseChrisLines(bool bUseChrisLines)
	{
		this.m_bSetUseChrisLines = bUseChrisLines;
	}

	public bool IsTopicPresent(string sTopic)
	{
		return this.m_gTopicManager.GetTopicValue(sTopic, false);
	}

	/// <summary>
	/// Reads the dialogue file if it exists; otherwise writes m_DialogJSON out to it and uses that
	/// text. Loading in Awake means the tables are ready before the Start methods of scene objects
	/// query them.
	/// </summary>
	private void Awake()
	{
		if (ValroNexFile.Exists("enEN_WheelsOfAurelia.json"))
		{
			Debug.Log("File enEN_WheelsOfAurelia.json found");
			this.ReadFromExternalFile("enEN_WheelsOfAurelia.json");
		}
		else
		{
			Debug.LogError("File enEN_WheelsOfAurelia.json NOT found");
			this.WriteToExternalFile("enEN_WheelsOfAurelia.json");
		}
		this.LoadLinecodes();
	}

	/// <summary>
	/// Keeps a copy of the loaded text in m_DialogJSON.
	/// </summary>
	private void Start()
	{
		this.m_DialogJSON = this.m_sJSONContent;
	}

	/// <summary>
	/// Expects aPrioritizedList sorted by ascending priority and walks it in order. A run of equal
	/// priorities goes through Shuffle and is taken until itemsNeeded is reached. Example with
	/// priorities 1, 2, 2, 2, 5 and three needed: 1 is taken alone because the next value is
	/// higher, then the run of three 2s yields two of them. Returns false only for an empty list,
	/// and aOut never holds more than itemsNeeded.
	/// </summary>
	private bool GetRandomizedPotentials(ref List<LinecodeManager.LineEntry> aPrioritizedList, int itemsNeeded, out List<LinecodeManager.LineEntry> aOut)
	{
		aOut = new List<LinecodeManager.LineEntry>();
		if (aPrioritizedList.Count > 0)
		{
			int index = 0;
			int runEnd = 0;
			int taken = 0;
			List<LinecodeManager.LineEntry> equalRun = new List<LinecodeManager.LineEntry>();
			while (taken < itemsNeeded && index < aPrioritizedList.Count)
			{
				// A strictly higher next priority means the current entry is alone at its level.
				// The last element always falls to the run branch as a run of one.
				runEnd = index + 1;
				if (runEnd < aPrioritizedList.Count && aPrioritizedList[index].priority < aPrioritizedList[runEnd].priority)
				{
					aOut.Add(aPrioritizedList[index]);
					taken++;
				}
				else
				{
					equalRun.Clear();
					equalRun.Add(aPrioritizedList[index]);
					while (runEnd < aPrioritizedList.Count && aPrioritizedList[index].priority == aPrioritizedList[runEnd].priority)
					{
						equalRun.Add(aPrioritizedList[runEnd]);
						runEnd++;
					}
					// Jumps to the run's last element so the index++ below lands on the first
					// entry after the run.
					index = runEnd - 1;
					equalRun.Shuffle<LinecodeManager.LineEntry>();
					foreach (LinecodeManager.LineEntry LineEntry in equalRun)
					{
						aOut.Add(LineEntry);
						taken++;
						if (taken > itemsNeeded - 1)
						{
							break;
						}
					}
				}
				index++;
			}
			return true;
		}
		return false;
	}

	private void ReadFromExternalFile(string sFilename)
	{
		this.m_sJSONContent = ValroNexFile.ReadAllText(sFilename);
	}

	private void WriteToExternalFile(string sFilename)
	{
		this.m_sJSONContent = this.m_DialogJSON;
		ValroNexFile.WriteAllText(sFilename, this.m_sJSONContent);
	}

	private void SetTopicsForEntry(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in rLineEntry.aSetTopicList)
			{
				this.m_gTopicManager.SetTopicTo(keyValuePair.Key, keyValuePair.Value);
			}
		}
	}

	/// <summary>
	/// A line is silent when it has no antirequisites and either has priority 1 or lists a silence
	/// topic.
	/// </summary>
	private bool IsSilence(LinecodeManager.LineEntry rLineEntry)
	{
		return (rLineEntry.aAntireqList == null || rLineEntry.aAntireqList.Count == 0) && (rLineEntry.priority == 1 || (rLineEntry.aSetTopicList != null && rLineEntry.aSetTopicList.ContainsKey("silence")));
	}

	/// <summary>
	/// Matches the literal names buffer and idle, not m_sBufferTopic, and is case-sensitive.
	/// </summary>
	private bool IsThrowaway(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in rLineEntry.aSetTopicList)
			{
				if (keyValuePair.Key.Equals("buffer") || keyValuePair.Key.Equals("idle"))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only lines with antirequisites are marked played, so lines without any stay eligible every
	/// time. The lookup returns the same entry object from the current scene's table.
	/// </summary>
	private void SetLinePlayed(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.aAntireqList != null && rLineEntry.aAntireqList.Count != 0)
		{
			this.m_aCurrentLinecodes[rLineEntry.sLinecode].bPlayedAlready = true;
		}
	}

	/// <summary>
	/// An empty sLimitConversationToTopic means no limit. Any other value keeps only lines whose
	/// conversation-ending antirequisite equals it, and null matches nothing. Results are in
	/// ascending priority, with ties kept in table order.
	/// </summary>
	private void GetLineEntriesByCharacter(string sCharacter, string sLimitConversationToTopic, out List<LinecodeManager.LineEntry> aOut)
	{
		List<LinecodeManager.LineEntry> aUnordered = new List<LinecodeManager.LineEntry>();
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in this.m_aCurrentLinecodes)
		{
			if (keyValuePair.Value.sCharacter.Equals(sCharacter) && this.IsEntryAllowed(keyValuePair.Value) && (sLimitConversationToTopic == "" || (keyValuePair.Value.sConversationEndingAntirequisite != null && keyValuePair.Value.sConversationEndingAntirequisite.Equals(sLimitConversationToTopic))))
			{
				aUnordered.Add(keyValuePair.Value);
			}
		}
		aOut = (from rLineEntry in aUnordered.OrderBy((LinecodeManager.LineEntry rLineEntry) => rLineEntry.priority)
		select rLineEntry).ToList<LinecodeManager.LineEntry>();
	}

	/// <summary>
	/// Mirror of GetLineEntriesByCharacter that keeps every character except sCharacter.
	/// </summary>
	private void GetLineEntriesNOTByCharacter(string sCharacter, string sLimitConversationToTopic, out List<LinecodeManager.LineEntry> aOut)
	{
		List<LinecodeManager.LineEntry> aUnordered = new List<LinecodeManager.LineEntry>();
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in this.m_aCurrentLinecodes)
		{
			if (!keyValuePair.Value.sCharacter.Equals(sCharacter) && this.IsEntryAllowed(keyValuePair.Value) && (sLimitConversationToTopic == "" || (keyValuePair.Value.sConversationEndingAntirequisite != null && keyValuePair.Value.sConversationEndingAntirequisite.Equals(sLimitConversationToTopic))))
			{
				aUnordered.Add(keyValuePair.Value);
			}
		}
		aOut = (from rLineEntry in aUnordered.OrderBy((LinecodeManager.LineEntry rLineEntry) => rLineEntry.priority)
        select rLineEntry).ToList<LinecodeManager.LineEntry>();
	}

	private bool GetLineEntryByLinecode(string sLinecode, out LinecodeManager.LineEntry rLineEntry)
	{
		return this.m_aCurrentLinecodes.TryGetValue(sLinecode, out rLineEntry);
	}

	/// <summary>
	/// Each prerequisite topic must currently equal its stored value (true), and no antirequisite
	/// topic may equal its value. Lines already played are always rejected.
	/// </summary>
	private bool IsEntryAllowed(LinecodeManager.LineEntry rLineEntry)
	{
		if (!rLineEntry.bPlayedAlready)
		{
			if (rLineEntry.aPrereqList != null)
			{
				foreach (KeyValuePair<string, bool> prereq in rLineEntry.aPrereqList)
				{
					if (!this.m_gTopicManager.GetTopicValue(prereq.Key, false).Equals(prereq.Value))
					{
						return false;
					}
				}
			}
			if (rLineEntry.aAntireqList != null)
			{
				foreach (KeyValuePair<string, bool> antireq in rLineEntry.aAntireqList)
				{
					if (this.m_gTopicManager.GetTopicValue(antireq.Key, false).Equals(antireq.Value))
					{
						return false;
					}
				}
			}
			return true;
		}
		return false;
	}

	private void LoadLinecodes()
	{
		// Scenes are read as S0, S1, S2 and so on until the first missing key, so a gap in the
		// numbering drops every later scene.
		JSONNode root = JSON.Parse(this.m_sJSONContent);
		int sceneIndex = 0;
		string sceneKey = "S0";
		while (root[sceneKey] != null)
		{
			Dictionary<string, LinecodeManager.LineEntry> sceneLines = new Dictionary<string, LinecodeManager.LineEntry>();
			for (int i = 0; i < root[sceneKey].Count; i++)
			{
				LinecodeManager.LineEntry LineEntry = new LinecodeManager.LineEntry();
				LineEntry.sLinecode = (string)root[sceneKey][i]["linecode"];
				string lineChris = (string)root[sceneKey][i]["linechris"];
				if (lineChris != null)
				{
					LineEntry.sLineEnglishChris = lineChris;
				}
				LineEntry.sLineEnglishOld = (string)root[sceneKey][i]["line"];
				string lineItalian = (string)root[sceneKey][i]["lineitalian"];
				if (lineItalian != null)
				{
					LineEntry.sLineItalian = lineItalian;
				}
				string lineFrench = (string)root[sceneKey][i]["linefrench"];
				if (lineFrench != null)
				{
					LineEntry.sLineFrench = lineFrench;
				}
				string lineSpanish = (string)root[sceneKey][i]["linespanish"];
				if (lineSpanish != null)
				{
					LineEntry.sLineSpanish = lineSpanish;
				}
				string lineGerman = (string)root[sceneKey][i]["linegerman"];
				if (lineGerman != null)
				{
					LineEntry.sLineGerman = lineGerman;
				}
				string lineRussian = (string)root[sceneKey][i]["linerussian"];
				if (lineRussian != null)
				{
					LineEntry.sLineRussian = lineRussian;
				}
				LineEntry.sCharacter = (string)root[sceneKey][i]["character"];
				if (LineEntry.sCharacter == null)
				{
					Debug.LogError("Character is null for linecode " + LineEntry.sLinecode);
				}
				else
				{
					// Enum.Parse throws for a name outside CHARACTERS, which stops loading; the
					// parsed value itself is not kept.
					Convert.ToInt32(Enum.Parse(typeof(LinecodeManager.CHARACTERS), LineEntry.sCharacter));
				}
				LineEntry.sExpression = (string)root[sceneKey][i]["expression"];
				LineEntry.priority = root[sceneKey][i]["priority"].AsInt;
				LineEntry.bPlayedAlready = false;
				// List fields are split on runs of non-word characters: a, b;c gives the keys a, b
				// and c. A leading separator gives an empty first key.
				string pattern = "\\W+";
				if (root[sceneKey][i]["prerequisites"] != null && !root[sceneKey][i]["prerequisites"].Equals(""))
				{
					string[] keys = Regex.Split((string)root[sceneKey][i]["prerequisites"], pattern);
					LineEntry.aPrereqList = new Dictionary<string, bool>();
					foreach (string key in keys)
					{
						// A repeated key is logged and only the first is kept.
						try
						{
							LineEntry.aPrereqList.Add(key, true);
						}
						catch (ArgumentException)
						{
							Debug.LogError("An prerequisite with Key = " + key + " already exists.");
						}
					}
				}
				if (root[sceneKey][i]["antirequisites"] != null && !root[sceneKey][i]["antirequisites"].Equals(""))
				{
					string[] keys = Regex.Split((string)root[sceneKey][i]["antirequisites"], pattern);
					LineEntry.aAntireqList = new Dictionary<string, bool>();
					if (keys.Length != 0)
					{
						// The first antirequisite listed becomes the conversation-ending topic,
						// which the topic-limit filters and TurnOffTopicFor use.
						LineEntry.sConversationEndingAntirequisite = keys[0];
					}
					foreach (string key in keys)
					{
						try
						{
							LineEntry.aAntireqList.Add(key, true);
						}
						catch (ArgumentException)
						{
							Debug.LogError("An antirequisite with Key = " + key + " already exists.");
						}
					}
				}
				if (root[sceneKey][i]["topics"] != null && !root[sceneKey][i]["topics"].Equals(""))
				{
					string[] keys = Regex.Split((string)root[sceneKey][i]["topics"], pattern);
					LineEntry.aSetTopicList = new Dictionary<string, bool>();
					foreach (string key in keys)
					{
						try
						{
							LineEntry.aSetTopicList.Add(key, true);
						}
						catch (ArgumentException)
						{
							Debug.LogError("An topic with Key = " + key + " already exists.");
						}
					}
				}
				// A duplicate linecode within one scene throws here; the same linecode may repeat
				// across scenes.
				sceneLines.Add(LineEntry.sLinecode, LineEntry);
			}
			this.m_aLinecodesByScene.Add(sceneKey, sceneLines);
			sceneIndex++;
			sceneKey = "S" + sceneIndex.ToString();
		}
		// Starts at S1, not S0. If S1 is absent, the current table stays empty.
		this.SetCurrentScene("S1");
	}

	/// <summary>
	/// For each entry with antirequisites, picks the key that appears in the most entries of
	/// aLinecodes instead of the first-listed key that LoadLinecodes sets. Ties keep the earlier
	/// key because the comparison is strict. Example: counts a=3 and b=5 for an entry listing a and
	/// b give b. An entry with an empty antirequisite list gets null.
	/// </summary>
	private void SetConversationEndingsComplex(ref Dictionary<string, LinecodeManager.LineEntry> aLinecodes)
	{
		Dictionary<string, int> antireqCounts = new Dictionary<string, int>();
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in aLinecodes)
		{
			LinecodeManager.LineEntry LineEntry = keyValuePair.Value;
			if (LineEntry.aAntireqList != null)
			{
				foreach (KeyValuePair<string, bool> antireq in LineEntry.aAntireqList)
				{
					string key = antireq.Key;
					int count = 0;
					if (antireqCounts.TryGetValue(key, out count))
					{
						antireqCounts[key] = count + 1;
					}
					else
					{
						antireqCounts.Add(key, 1);
					}
				}
			}
		}
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in aLinecodes)
		{
			LinecodeManager.LineEntry lineEntry = keyValuePair.Value;
			if (lineEntry.aAntireqList != null)
			{
				int bestCount = 0;
				string sConversationEndingAntirequisite = null;
				foreach (KeyValuePair<string, bool> antireq in lineEntry.aAntireqList)
				{
					int count = 0;
					if (antireqCounts.TryGetValue(antireq.Key, out count))
					{
						if (bestCount < count)
						{
							bestCount = count;
							sConversationEndingAntirequisite = antireq.Key;
						}
					}
					else
					{
						Debug.Log("ERROR: could not find antireq count for " + antireq.Key);
					}
				}
				lineEntry.sConversationEndingAntirequisite = sConversationEndingAntirequisite;
			}
		}
	}

	/// <summary>
	/// One dialogue line as parsed from JSON. It is a class, so the tables and every list built
	/// from them share each instance, and a played flag set through any of them is seen by all.
	/// </summary>
	private class LineEntry
	{
		public string sLinecode;

		public string sLineEnglishOld;

		public string sLineEnglishChris;

		public string sLineItalian;

		public string sLineSpanish;

		public string sLineFrench;

		public string sLineRussian;

		public string sLineGerman;

		public string sCharacter;

		public string sExpression;

		/// <summary>
		/// Lower values are offered first. Priority 1 counts toward silence in IsSilence, and a
		/// negative value moves a response to the middle slot.
		/// </summary>
		public int priority;

		/// <summary>
		/// Maps a topic name to its required value; LoadLinecodes stores true for every key.
		/// </summary>
		public Dictionary<string, bool> aPrereqList;

		public Dictionary<string, bool> aAntireqList;

		public Dictionary<string, bool> aSetTopicList;

		public bool bPlayedAlready;

		/// <summary>
		/// Checked by the topic-limit filters and set by TurnOffTopicFor; null when the line has no
		/// antirequisites.
		/// </summary>
		public string sConversationEndingAntirequisite;
	}

	/// <summary>
	/// Used only to validate the character field while loading.
	/// </summary>
	private enum CHARACTERS
	{
		Lella,
		Olga,
		Angelo,
		Edoardo,
		Valerio,
		Jacky,
		Cecchini,
		Lenzi,
		Benny,
		Duccio,
		Loic,
		Lorenza,
		Giovanni,
		Hippie
	}
}
