/*
 * Its Start and Update have no body, so this component does nothing at runtime.
 */
using UnityEngine;

using Sony.NP;
using UnityEngine.SceneManagement;
using LanleLia.Save;
using LanleLia.Utility;

namespace LanleLia.Online.Ranking
{
	public class RankingManager : MonoBehaviour
	{
		protected void Start()
		{
		}
		
		protected void Update()
		{
		}
	}
}
