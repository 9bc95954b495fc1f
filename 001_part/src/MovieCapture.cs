/*
 * Saves screenshots and frame sequences into the user's personal folder, driven by key presses. C
 * saves a single numbered PNG, K renders the configured cameras into an offscreen, scaled PNG, and
 * R toggles recording. Recording moves a small state field through three values across Update
 * calls: a setup pass fixes the capture frame rate and creates a per-take folder, then every frame
 * writes a PNG until recording is turned off. The take counter is kept in PlayerPrefs, and the
 * object survives scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class MovieCapture : MonoBehaviour
{
    public int scaleFactor = 1;

    string folderName;
    string realFolder;
    int frameRate;
    public bool recording;
    int startRecoring; // 0 doesn't started, 1 need to setup, 2 recording
    int take;
    int count;

    public Camera[] cameras;

    public virtual void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
        // The take number persists between sessions, so each new recording gets a fresh folder
        // suffix.
        take = PlayerPrefs.GetInt("take", 0);
        folderName = "ValroNex_TRAILER";
        realFolder = "";
        frameRate = 60;
        count = 1;
    }

    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/";
            // Each press writes the next number, ValroNex1.png then ValroNex2.png; count starts
            // again at 1 on every launch.
            ScreenCapture.CaptureScreenshot(string.Format("{0}/ValroNex" + count + ".png", folderPath), scaleFactor);
            count++;
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            recording = !recording;
            if (recording)
            {
                take++;
                PlayerPrefs.SetInt("take", take);
            }
        }

        // This only requests setup; the folder and frame rate are prepared in the block below
        // during the same Update.
        if (recording && startRecoring == 0)
        {
            startRecoring = 1;
        }

        if (!recording && startRecoring == 2)
        {
            startRecoring = 0;
            // Zero returns game time to real time once recording stops.
            Time.captureFramerate = 0;
        }

        if (startRecoring == 1)
        {
            // A fixed capture frame rate makes every frame advance game time by 1/60 s whatever
            // the real render time, so the saved frames play back at normal speed at 60 fps.
            Time.captureFramerate = frameRate;
            // Take 3, for example, writes into ValroNex_TRAILER3 inside the personal folder.
            realFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + folderName + PlayerPrefs.GetInt("take", 0);
            System.IO.Directory.CreateDirectory(realFolder);

            startRecoring = 2;
        }

        if (recording)
        {
            // D04 zero-pads the frame count, so frame 37 of take 3 becomes "0037
            // shotValroNex_take3.png" and the files sort in frame order.
            ScreenCapture.CaptureScreenshot(string.Format("{0}/{1:D04} shotValroNex_take" + take.ToString() + ".png", realFolder, Time.frameCount));
        }
    }

    public static string ScreenShotName(int width, int height)
    {
        return string.Format("{0}/WOAscreen_{1}x{2}_{3}.png", Environment.GetFolderPath(Environment.SpecialFolder.Personal), width, height, System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    public virtual void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            StartCoroutine(SaveScreenshot());
        }
    }

    public virtual IEnumerator SaveScreenshot()
    {
        // With scaleFactor 2 on a 1920x1080 screen, the shot is 3840x2160.
        int resWidth = Screen.width * scaleFactor;
        int resHeight = Screen.height * scaleFactor;

        // wait for graphics to render
        yield return new WaitForEndOfFrame();

        RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
        RenderTexture.active = rt;

        Texture2D screenShot = null;

        // get two quaters of screen  
        for (int i = 0; i < cameras.Length; i++)
        {
            // Every camera draws into the same render target, and ReadPixels copies the whole
            // target on each pass, so the texture ends up holding the target as it stands after
            // the last camera has rendered.
            cameras[i].targetTexture = rt;

            if (screenShot == null)
                screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);

            cameras[i].Render();

            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            cameras[i].targetTexture = null;
        }

        RenderTexture.active = null; // added to avoid errors

        UnityEngine.Object.Destroy(rt);

        // encode for file  
        byte[] bytes = screenShot.EncodeToPNG();
        UnityEngine.Object.Destroy(screenShot);

        // The timestamp only has one-second resolution, so two shots taken in the same second at
        // the same size get the same name.
        string filename = MovieCapture.ScreenShotName(resWidth, resHeight);

        System.IO.File.WriteAllBytes(filename, bytes);

        Debug.Log(string.Format("Took screenshot to: {0}", filename));
    }
}
