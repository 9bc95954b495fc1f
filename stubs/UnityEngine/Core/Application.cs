// Stand-in for the engine's Application, SystemInfo and PlayerPrefs: the player's environment, fed by the host.
using System;
using System.Collections.Generic;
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
        public static string graphicsDeviceVendor => "Stand-in";
        // Host-side: false acts as a device without image effects.
        public static bool supportsImageEffects { get; set; } = true;
        static SystemInfo() { Host.OnReset(() => supportsImageEffects = true); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new();

        public static int GetInt(string key, int defaultValue = 0) => s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteAll() => s_Values.Clear();
        public static void Save() { }
    }
}
