// Stand-in for the engine's coroutine machinery: yield instructions, Coroutine handles and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Anything a coroutine may yield that finishes on its own (a web request, a load...).
    public interface IYieldable { bool IsDone { get; } }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Not an IEnumerator in this stub, unlike Unity's CustomYieldInstruction, which is an
    /// enumerator whose MoveNext returns keepWaiting; Coroutine.Ready polls keepWaiting directly
    /// instead.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string name;
        internal readonly Stack<IEnumerator> stack = new();
        internal bool done;
        internal object wait;
        internal int waitFrame;
        internal double resumeAt;
        List<Coroutine> waiters;
        static readonly Dictionary<Type, PropertyInfo> s_KeepWaiting = new();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            this.owner = owner;
            root = routine;
            this.name = name;
            stack.Push(routine);
        }

        internal bool AtEndOfFrame => !done && wait is WaitForEndOfFrame;

        internal bool Ready()
        {
            if (Time.frameCount <= waitFrame) return false;
            switch (wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.t >= resumeAt;
                case WaitForEndOfFrame _: return false;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case IYieldable y: return y.IsDone;
            }
            // Any other yielded object whose type has a public or non-public bool keepWaiting
            // property waits while that property reads true; Unity does no such lookup and resumes
            // after one frame for a yielded object it does not recognise.
            var t = wait.GetType();
            if (!s_KeepWaiting.TryGetValue(t, out var p))
                s_KeepWaiting[t] = p = t.GetProperty("keepWaiting", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return p == null || p.PropertyType != typeof(bool) || !(bool)p.GetValue(wait);
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested at once, as the engine does.
        internal void Advance()
        {
            while (!done)
            {
                if (owner.m_Destroyed) { done = true; return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds s) resumeAt = Time.t + s.seconds;
                if (y is Coroutine c && !c.done) (c.waiters ??= new List<Coroutine>()).Add(this);
                return;
            }
        }

        void Finish()
        {
            done = true;
            if (waiters == null) return;
            foreach (var w in waiters)
                if (!w.done && w.wait == this) { w.wait = null; w.Advance(); }
        }
    }
}
