using LanleLia.Save;
using UnityEngine;

// The player's options and choices. The options and the last car and start point are kept in the
// save; controls and scenic mode last one session.
public static class GameClass
{
	// 0 = pad, 1 = keyboard: the device the menu saw last.
	public static int controls = 1;
	public static bool fullscreen;
	// A TextManager language code.
	public static string language = "en";
	public static int lastUsedCar = (int)CARS.Citroen2cv;
	// Steps 0..5.
	public static int musicVolume = 5;
	public static int sfxVolume = 5;
	// 0 low, 1 medium, 2 high.
	public static int quality = 1;
	// 0x0 = not chosen.
	public static Resolution resolution;
	public static bool scenicMode;
	// A StartFrom value.
	public static int startFrom = (int)StartFrom.None;
	// 0 small, else big.
	public static int textSize;
	// 0..5.
	public static int textSpeed = 5;
	public static bool vsync;

	// A missing key reads (and is stored) as its default, so after SaveMap.DeleteAll() this gives
	// the defaults.
	public static void LoadParameters()
	{
		fullscreen = SaveMap.GetBool("fullscreen", false);
		language = SaveMap.GetString("language", "en");
		lastUsedCar = SaveMap.GetInt("LastUsedCar", (int)CARS.Citroen2cv);
		musicVolume = SaveMap.GetInt("musicVolume", 5);
		sfxVolume = SaveMap.GetInt("sfxVolume", 5);
		quality = SaveMap.GetInt("quality", 1);
		resolution.width = SaveMap.GetInt("resolutionWidth", 0);
		resolution.height = SaveMap.GetInt("resolutionHeight", 0);
		startFrom = SaveMap.GetInt("startFrom", (int)StartFrom.None);
		textSize = SaveMap.GetInt("textSize", 0);
		textSpeed = SaveMap.GetInt("textSpeed", 5);
		vsync = SaveMap.GetBool("vsync", false);
	}

	public static void SaveParameters()
	{
		SaveMap.SetBool("fullscreen", fullscreen);
		SaveMap.SetString("language", language);
		SaveMap.SetInt("LastUsedCar", lastUsedCar);
		SaveMap.SetInt("musicVolume", musicVolume);
		SaveMap.SetInt("sfxVolume", sfxVolume);
		SaveMap.SetInt("quality", quality);
		SaveMap.SetInt("resolutionWidth", resolution.width);
		SaveMap.SetInt("resolutionHeight", resolution.height);
		SaveMap.SetInt("startFrom", startFrom);
		SaveMap.SetInt("textSize", textSize);
		SaveMap.SetInt("textSpeed", textSpeed);
		SaveMap.SetBool("vsync", vsync);
		GameObject.Find("LanleLiaManager").GetComponent<SaveManager>().Save();
	}
}
