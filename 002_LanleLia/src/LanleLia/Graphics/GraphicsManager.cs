/*
 * On start, requests 60 fps, 8x antialiasing, vsync every refresh, and fullscreen 1920x1080.
 */
using UnityEngine;

namespace LanleLia.Graphics
{
	public class GraphicsManager : MonoBehaviour
	{
		protected void Start()
		{
			Application.targetFrameRate = 60;
			QualitySettings.antiAliasing = 8;
			QualitySettings.vSyncCount = 1;
			
			Screen.SetResolution(1920, 1080, true);
		}
	}
}
