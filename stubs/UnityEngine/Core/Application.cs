// Stand-in for the engine's Application, SystemInfo and PlayerPrefs: the player's environment, fed by the host.
// PlayerPrefs are kept across runs in the file "prefs" (a line "key=value" each) in persistentDataPath: read on
// first use after a host reset, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor => Host.IsEditor;
        public static bool isPlaying => true;
        public static string persistentDataPath => Host.PersistentDataPath;
        public static string streamingAssetsPath => Host.StreamingAssetsPath;
        public static int targetFrameRate { get; set; } = -1;

        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);

        public static void Quit()
        {
            Host.QuitRequested = true;
            if (Engine.QuitSent) return;
            Engine.QuitSent = true;
            foreach (var b in Engine.Behaviours.ToArray())
                if (!b.m_Destroyed && b.awoken) Engine.Call(b, "OnApplicationQuit");
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; } =
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        // Host-side: false acts as a device without image effects.
        public static bool supportsImageEffects { get; set; } = true;
        static SystemInfo() { Host.OnReset(() => supportsImageEffects = true); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");
        static Dictionary<string, int> Values => s_Values ??= !File.Exists(FilePath) ? new() : File.ReadAllLines(FilePath)
            .ToDictionary(l => l[..l.LastIndexOf('=')], l => int.Parse(l[(l.LastIndexOf('=') + 1)..]));

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        internal static void Unload() => s_Values = null;
    }
}
