// Stand-ins for UnityEngine.Screen, Cursor, QualitySettings and RenderSettings: settings the game reads back
// (a 1920x1080 screen by default; three quality levels, as the game's options offer).
namespace UnityEngine
{
    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }
    public enum CursorLockMode { None, Locked, Confined }

    public static class Screen
    {
        static Screen() { Host.OnReset(Defaults); Defaults(); }
        static void Defaults() { width = 1920; height = 1080; fullScreen = true; }

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        /// <summary>
        /// The refresh rate is always 60 here, whatever the display reports in Unity.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// A fixed list of three modes in this stub, whereas Unity lists the modes the display
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            // Takes effect at once and ignores preferredRefreshRate; in Unity the switch happens
            // only when the current frame finishes.
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        static Cursor() { Host.OnReset(() => { visible = true; lockState = CursorLockMode.None; }); }
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class QualitySettings
    {
        static int level;
        static QualitySettings() { Host.OnReset(() => { level = 0; activeColorSpace = ColorSpace.Gamma; antiAliasing = 0; vSyncCount = 1; }); }

        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { if (index >= 0 && index < 3) level = index; }
        public static ColorSpace activeColorSpace { get; set; } = ColorSpace.Gamma;
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
    }

    public static class RenderSettings
    {
        static RenderSettings() { Host.OnReset(Defaults); Defaults(); }
        static void Defaults()
        {
            ambientLight = new Color(0.212f, 0.227f, 0.259f); fog = false; fogColor = Color.gray; fogDensity = 0.01f; skybox = null;
        }
        public static Color ambientLight { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static Material skybox { get; set; }
    }
}
