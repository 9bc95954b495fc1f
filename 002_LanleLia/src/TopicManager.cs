using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The story's topic flags. They are static so that they outlive a reload of the level scene and
/// carry the story from scene to scene; InitializeTopicManager clears them. Topic names are
/// matched without regard to case.
/// </summary>
public class TopicManager : MonoBehaviour
{
	/// <summary>
	/// Upper-cased topics set to true since the dialogue system last cleared this set.
	/// </summary>
	public static HashSet<string> m_recentTopics = new HashSet<string>();

	private static Dictionary<string, bool> m_aTopics = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

	public void InitializeTopicManager()
	{
		m_aTopics.Clear();
		m_recentTopics.Clear();
	}

	/// <summary>
	/// A topic set to true is also handed, upper-cased, to the encyclopedia in the scene (an
	/// active object named "Wheelspedia"), which unlocks the entries that list it.
	/// </summary>
	public void SetTopicTo(string sTopic, bool bValue)
	{
		m_aTopics[sTopic] = bValue;
		if (bValue)
		{
			string sUpper = sTopic.ToUpper();
			m_recentTopics.Add(sUpper);
			GameObject wheelspedia = GameObject.Find("Wheelspedia");
			if (wheelspedia != null)
			{
				wheelspedia.SendMessage("AddTopic", sUpper, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// A topic never set reads as bDefault.
	/// </summary>
	public bool GetTopicValue(string sTopic, bool bDefault = false)
	{
		bool bValue;
		return m_aTopics.TryGetValue(sTopic, out bValue) ? bValue : bDefault;
	}
}
