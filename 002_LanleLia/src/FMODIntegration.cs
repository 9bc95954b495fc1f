using System.Collections;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/// <summary>Class to easily interact with Engine FMOD</summary>
public class FMODIntegration : MonoBehaviour
{
    #region Variables

    /// <summary>FModBus instance for the musics</summary>
    private static Bus musicBus;

    /// <summary>FModBus instance for the sfx</summary>
    private static Bus sfxBus;

    /// <summary>FModBus instance for the world sfx</summary>
    private static Bus worldSfxBus;

    #endregion

    #region UnityMonobehaviour

    private void Awake() { }

    #endregion

    #region Private

    /// <summary>
    /// Retrieve the FModBus at the given path and log an error if it is not found
    /// </summary>
    /// <param name="path">Path of the FModBus</param>
    /// <param name="bus">FmodBus</param>
    private static void RetrieveBus(string path, out Bus bus)
    {
        // On failure the bus stays invalid, so every later volume or pause call tries the lookup
        // again and logs the error again.
        if (RuntimeManager.StudioSystem.getBus(path, out bus) != FMOD.RESULT.OK) {
            Debug.LogError("FMOD bus not found: " + path);
        }
    }

    #endregion

    #region Public

    /// <summary>Modify the Volume from Musics</summary>
    /// <param name="volume">Volume to increase/decrease</param>
    public static void SetMusicVolume(float volume)
    {
        // Check if the music bus is valid and if not get the data
        if (musicBus.isValid() == false) {
            // The bus handle is looked up only once, and later calls reuse the cached static
            // handle.
            FMODIntegration.RetrieveBus("bus:/MUSIC", out musicBus);
        }

        // Modify the volume from Musics
        musicBus.setVolume(volume);
    }

    /// <summary>Modify the Volume from SFXs</summary>
    /// <param name="volume">Volume to increase/decrease</param>
    public static void SetSFXVolume(float volume)
    {
        // Check if the sfx bus is valid and if not get the data
        if (sfxBus.isValid() == false) {
            FMODIntegration.RetrieveBus("bus:/SFX", out sfxBus);
        }

        // Modify the volume from SFXs
        sfxBus.setVolume(volume);
    }

    /// <summary>Modify the Volume from World SFXs</summary>
    /// <param name="volume">Volume to increase/decrease</param>
    public static void SetWorldVolume(float volume)
    {
        // Check if the worldsfx is valid and if not get the data
        if (worldSfxBus.isValid() == false) {
            FMODIntegration.RetrieveBus("bus:/SFX/WORLD", out worldSfxBus);
        }

        // Modify the volume from World SFXs
        worldSfxBus.setVolume(volume);
    }

    /// <summary>Coroutine to FadeOut the World Volume</summary>
    /// <param name="time">Time to take to complete the FadeOut action</param>
    public static IEnumerator FadeOutWorldVolume(float time)
    {
        // Check if the worldsfx is valid and if not get the data
        if (worldSfxBus.isValid() == false) {
            // The fade starts from the bus's current volume and lowers it by deltaTime / time each
            // frame. Starting at 1 with time 2, it reaches 0 after about 2 seconds, and a lower
            // starting volume finishes sooner. If the volume is already 0 the loop is skipped. The
            // final setVolume(0) clears the negative leftover from the last step.
            FMODIntegration.RetrieveBus("bus:/SFX/WORLD", out worldSfxBus);
        }

        // Initialize a local variable to the volume
        float volume;

        // Get the world volume with the local variable
        worldSfxBus.getVolume(out volume);

        // Do this action constantly until the volume is down
        while(volume > 0) {
            // Apply the current volume
            worldSfxBus.setVolume(volume);

            // Decrease the volume over time
            volume -= Time.deltaTime / time;

            // Wait to finish the action
            yield return null;
        }

        // Make sure the volume ends fully down
        worldSfxBus.setVolume(0f);
    }

    /// <summary>Pause/Unpause all the FMOD Audios</summary>
    /// <param name="paused">True or False</param>
    public static void PauseAudio(bool paused)
    {
        // Check if the sfx bus is valid and if not get the data
        if (sfxBus.isValid() == false) {
            // All three buses are fetched before any is paused, so one call pauses or resumes
            // every group together.
            FMODIntegration.RetrieveBus("bus:/SFX", out sfxBus);
        }

        // Check if the music bus is valid and if not get the data
        if (musicBus.isValid() == false) {
            FMODIntegration.RetrieveBus("bus:/MUSIC", out musicBus);
        }

        // Check if the worldsfx is valid and if not get the data
        if (worldSfxBus.isValid() == false) {
            FMODIntegration.RetrieveBus("bus:/SFX/WORLD", out worldSfxBus);
        }

        // Pause/Unpause the audio
        sfxBus.setPaused(paused);
        // The world bus path sits under the SFX path, so it may already follow the SFX pause. It
        // is still set directly to match.
        musicBus.setPaused(paused);
        worldSfxBus.setPaused(paused);
    }

    #endregion
}
