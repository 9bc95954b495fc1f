// Stand-in for the engine's player: the host-side API that registers scenes, runs frames and resets the stand-ins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        public static float FrameTime { get; set; } = 1f / 60f;
        public static bool IsDebugBuild { get; set; }
        public static bool IsEditor { get; set; }
        public static bool QuitRequested { get; internal set; }
        public static string StreamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        static string s_SavePath;
        public static string PersistentDataPath
        {
            get
            {
                s_SavePath ??= Environment.GetEnvironmentVariable("GAME_SAVE_DIR") is string env && env.Length > 0
                    ? env : Path.Combine(AppContext.BaseDirectory, "save");
                Directory.CreateDirectory(s_SavePath);
                return s_SavePath;
            }
            set => s_SavePath = value;
        }
        public static Action<string> Log { get; set; } =
            message => Console.Out.WriteLine("[t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + message);

        // Other stand-ins clear their statics here; Reset raises it.
        public static event Action ResetHooks;
        public static void OnReset(Action hook) => ResetHooks += hook;

        public static void RegisterScene(string name, Action build)
        {
            int i = Engine.Scenes.FindIndex(s => s.name == name);
            if (i >= 0) Engine.Scenes[i] = (name, build); else Engine.Scenes.Add((name, build));
        }

        // Marks a GameObject as a prefab asset: outside every scene, never awakened, kept across loads; Instantiate
        // gives live copies of it. Mark it before adding components when not inside a scene builder.
        public static GameObject Prefab(GameObject go)
        {
            var root = go.transform.root.gameObject;
            bool was = root.activeInHierarchy;
            root.m_Asset = true;
            Engine.ActiveChanged(root, was);
            return go;
        }

        public static void LoadScene(string name) => Engine.LoadScene(name);

        public static IReadOnlyList<GameObject> AllGameObjects()
            => Engine.Objects.Where(g => !g.m_Destroyed && !g.transform.root.gameObject.m_Asset).ToList();

        public static void Step()
        {
            Time.BeginFrame(FrameTime);
            Input.BeginFrame();
            GUI.BeginFrame();
            Engine.RunStarts();
            Time.FixedSteps(() => { Engine.Broadcast(Engine.FixedUpdate); Physics.SimulateTriggers(); });
            Engine.Broadcast(Engine.Update);
            Engine.RunCoroutines();
            Engine.RunInvokes();
            Engine.Broadcast(Engine.LateUpdate);
            Engine.Broadcast(Engine.OnGUI);
            Engine.EndOfFrame();
        }

        public static void Run(float gameSeconds, Action perFrame = null)
        {
            double end = Time.ut + gameSeconds - 1e-6;
            while (!QuitRequested && Time.ut < end)
            {
                Step();
                perFrame?.Invoke();
            }
        }

        public static void Reset()
        {
            Engine.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Unload();
            QuitRequested = false;
            ResetHooks?.Invoke();
        }
    }
}
