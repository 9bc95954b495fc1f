// Stand-in for the engine's player loop internals: live objects, message dispatch, activation, destruction, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class Timer { public MonoBehaviour owner; public string name; public Method method; public double at; public float rate; }
        internal sealed class Method { public MethodInfo info; public Type param; }

        internal static readonly List<GameObject> Objects = new();
        internal static readonly List<MonoBehaviour> Behaviours = new();
        internal static readonly List<MonoBehaviour> StartQueue = new();
        internal static readonly List<Coroutine> Running = new();
        internal static readonly List<Timer> Invokes = new();
        internal static readonly List<(Object obj, double at)> DestroyQueue = new();
        internal static readonly List<(string name, Action build)> Scenes = new();
        internal static Scene ActiveScene;
        internal static string PendingScene;
        internal static AsyncOperation PendingOp;
        internal static bool Building, QuitSent;

        // ---- messages, found by name on the script's type (public or private, inherited) ----
        static readonly Dictionary<(Type, string), Method[]> s_Methods = new();
        const BindingFlags Any = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static Method[] Candidates(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var found)) return found;
            var list = new List<Method>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Any))
                    if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters() is var ps && ps.Length <= 1)
                        list.Add(new Method { info = m, param = ps.Length == 0 ? null : ps[0].ParameterType });
            return s_Methods[(type, name)] = list.ToArray();
        }

        // The method a call with this value reaches: one whose parameter accepts the value, else a parameterless one.
        // Without a value only a parameterless method answers, unless lenient (a one-parameter method then gets null).
        internal static Method FindMethod(Type type, string name, object value, bool lenient = false)
        {
            Method none = null, one = null;
            foreach (var m in Candidates(type, name))
            {
                if (m.param == null) none ??= m;
                else if (value is null ? !m.param.IsValueType : m.param.IsInstanceOfType(value)) one ??= m;
            }
            return value is null ? (lenient ? none ?? one : none) : one ?? none;
        }

        internal static object Invoke(MonoBehaviour target, Method m, object value, bool startRoutine = true)
        {
            object result;
            try
            {
                var args = m.param == null ? null : new[] { value };
                result = m.info.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e) { Debug.LogException(e, target); return null; }
            // Any message whose method returns an IEnumerator is started as a coroutine, Update,
            // LateUpdate and FixedUpdate included, while Unity refuses those per-frame messages as
            // coroutines.
            if (startRoutine && result is IEnumerator routine && !target.m_Destroyed) target.StartCoroutine(routine);
            return result;
        }

        internal static void Call(MonoBehaviour b, string message, object value = null)
        {
            var m = FindMethod(b.GetType(), message, value);
            if (m != null) Invoke(b, m, value);
        }

        // The parameterless messages the loop sends, looked up once per script type.
        internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, FixedUpdate = 5, OnGUI = 6, OnDisable = 7, OnDestroy = 8;
        static readonly string[] s_Messages = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "FixedUpdate", "OnGUI", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, Method[]> s_Tables = new();

        internal static void Call(MonoBehaviour b, int message)
        {
            if (b.messages == null && !s_Tables.TryGetValue(b.GetType(), out b.messages))
                s_Tables[b.GetType()] = b.messages = Array.ConvertAll(s_Messages, n => FindMethod(b.GetType(), n, null));
            var m = b.messages[message];
            if (m != null) Invoke(b, m, null);
        }

        // ---- activation ----
        internal static void Wake(MonoBehaviour b)
        {
            if (Building || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, Awake); }
            Enable(b);
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (b.m_Destroyed || b.enabledState || !b.m_Enabled || !b.awoken || !b.m_GameObject.activeInHierarchy) return;
            b.enabledState = true;
            if (!b.started && !b.startQueued) { b.startQueued = true; StartQueue.Add(b); }
            Call(b, OnEnable);
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.enabledState) return;
            b.enabledState = false;
            Call(b, OnDisable);
        }

        internal static void Activate(GameObject go)
        {
            if (Building || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour b) Wake(b);
            foreach (var ch in go.m_Transform.children.ToArray()) Activate(ch.m_GameObject);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var ch in go.m_Transform.children.ToArray())
                foreach (var g in Tree(ch.m_GameObject)) yield return g;
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var g in Tree(go).ToArray())
                foreach (var c in g.components.ToArray()) if (c is MonoBehaviour b) Disable(b);
            foreach (var r in Running) if (!r.done && !r.owner.m_GameObject.activeInHierarchy) r.done = true;
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        // ---- destruction ----
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_Destroyed || o.m_Dying) return;
            if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'."); return; }
            o.m_Dying = true;
            if (o is GameObject go)
            {
                var tree = Tree(go).ToArray();
                foreach (var g in tree) g.m_Dying = true;
                if (go.activeInHierarchy) Deactivate(go);
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour b && b.awoken) Call(b, OnDestroy);
                foreach (var g in tree)
                {
                    g.m_Destroyed = true;
                    foreach (var c in g.components) c.m_Destroyed = true;
                }
                go.m_Transform.m_Parent?.children.Remove(go.m_Transform);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    if (b.awoken) Call(b, OnDestroy);
                }
                c.m_Destroyed = true;
                c.m_GameObject.components.Remove(c);
            }
            else o.m_Destroyed = true;
        }

        // ---- scenes ----
        internal static bool LoadScene(string name)
        {
            int index = Scenes.FindIndex(s => s.name == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            foreach (var go in Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent is null && !go.m_Kept && !go.m_Asset) DestroyNow(go);
            ActiveScene = new Scene(name, index);
            Time.levelStart = Time.t;
            Building = true;
            try { Scenes[index].build?.Invoke(); }
            finally { Building = false; }
            var all = Behaviours.ToArray();
            foreach (var b in all)
                if (!b.m_Destroyed && !b.awoken && b.m_GameObject.activeInHierarchy) { b.awoken = true; Call(b, Awake); }
            foreach (var b in all) Enable(b);
            foreach (var b in all)
                if (!b.m_Destroyed && b.awoken && b.m_GameObject.activeInHierarchy && b.m_GameObject.m_Transform.root.m_GameObject.m_Kept)
                    Call(b, "OnLevelWasLoaded", index);
            Compact();
            return true;
        }

        internal static void Compact()
        {
            Objects.RemoveAll(g => g.m_Destroyed);
            Behaviours.RemoveAll(b => b.m_Destroyed);
            Running.RemoveAll(c => c.done);
            Invokes.RemoveAll(t => t.owner is null);
        }

        // ---- frame phases ----
        internal static void RunStarts()
        {
            int n = StartQueue.Count;
            for (int i = 0; i < n; i++)
            {
                var b = StartQueue[i];
                b.startQueued = false;
                if (b.m_Destroyed || !b.enabledState || b.started) continue;
                b.started = true;
                Call(b, Start);
            }
            StartQueue.RemoveRange(0, n);
        }

        internal static void Broadcast(int message)
        {
            for (int i = 0, n = Behaviours.Count; i < n; i++)
            {
                var b = Behaviours[i];
                if (b.enabledState && b.started && !b.m_Destroyed) Call(b, message);
            }
        }

        internal static void RunCoroutines()
        {
            for (int i = 0, n = Running.Count; i < n; i++)
            {
                var c = Running[i];
                if (c.done) continue;
                if (c.owner.m_Destroyed) c.done = true;
                else if (c.Ready()) c.Advance();
            }
        }

        internal static void RunInvokes()
        {
            for (int i = 0, n = Invokes.Count; i < n; i++)
            {
                var t = Invokes[i];
                for (int k = 0; k < 100 && t.owner is not null && t.at <= Time.t; k++)
                {
                    if (t.owner.m_Destroyed) { t.owner = null; break; }
                    var owner = t.owner;
                    if (t.rate > 0) t.at += t.rate; else t.owner = null;
                    Invoke(owner, t.method, null);
                }
            }
        }

        internal static void EndOfFrame()
        {
            foreach (var c in Running.Where(c => c.AtEndOfFrame).ToArray())
                if (!c.owner.m_Destroyed) { c.wait = null; c.Advance(); }
            for (int i; (i = DestroyQueue.FindIndex(d => d.at <= Time.t)) >= 0;)
            {
                var o = DestroyQueue[i].obj;
                DestroyQueue.RemoveAt(i);
                DestroyNow(o);
            }
            if (PendingScene != null && (PendingOp == null || PendingOp.allowSceneActivation))
            {
                var name = PendingScene;
                var op = PendingOp;
                PendingScene = null;
                PendingOp = null;
                LoadScene(name);
                // Progress is set here to 1 together with isDone once the whole load has run in
                // this one call; Unity reports progress while loading and holds it at 0.9 while
                // allowSceneActivation is false.
                if (op != null) { op.progress = 1f; op.isDone = true; }
            }
            Compact();
        }

        internal static void Clear()
        {
            foreach (var go in Objects.ToArray()) if (go.m_Transform.m_Parent is null) DestroyNow(go);
            Objects.Clear(); Behaviours.Clear(); StartQueue.Clear(); Running.Clear(); Invokes.Clear(); DestroyQueue.Clear();
            ActiveScene = default;
            PendingScene = null;
            PendingOp = null;
            Building = QuitSent = false;
        }
    }
}
