/*
 * Marks an achievement as unlocked in SaveMap under "achievement" plus its number, logs it on
 * screen, and passes "ACH_" plus the number to the scene's ValroNexEpicManager.
 */
using UnityEngine;

using Sony.NP;
using Sony.NP.Trophies;
using UnityEngine.SceneManagement;

using LanleLia.Save;
using LanleLia.Utility;

namespace LanleLia.Online.Trophy
{
	public class TrophyManager : MonoBehaviour
	{
		private GameInfo m_GameInfo;
		private Texture2D m_TrophyIcon;
		private Texture2D m_TrophyGroupIcon;
		
		public int[] xboxtrophyIDs;
		public string[] iostrophyIDs;
		
		protected void Start()
		{
		}
		
		protected void Update()
		{
		}
		
		public void UnlockTrophy(int trophyID)
		{
			SaveMap.SetBool("achievement" + trophyID, true);
			OnScreenLog.Add("Unlocked achievement " + trophyID);
			
			// A ValroNexEpicManager must be in the scene, since FindObjectOfType returns null
			// otherwise.
			FindObjectOfType<ValroNexEpicManager>().UnlockAchievement("ACH_" + trophyID);
		}
	}
}
