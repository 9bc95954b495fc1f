// Stand-in for the engine's MonoBehaviour: script base class with coroutines and timed Invoke calls.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledState, started, startQueued;
        internal Engine.Method[] messages;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            if (!CanStart(methodName)) return null;
            var m = Engine.FindMethod(GetType(), methodName, value, true);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Engine.Invoke(this, m, value, false) is IEnumerator e ? Begin(e, methodName) : null;
        }
        bool CanStart(string what)
        {
            if (m_GameObject is not null && m_GameObject.activeInHierarchy && !m_Destroyed) return true;
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive! (" + what + ")");
            return false;
        }
        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (methodName == null && !CanStart(routine.GetType().Name)) return null;
            var c = new Coroutine(this, routine, methodName);
            Engine.Running.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in Engine.Running) if (ReferenceEquals(c.owner, this) && c.name == methodName) c.done = true;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Engine.Running) if (ReferenceEquals(c.owner, this) && c.root == routine) c.done = true;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null && ReferenceEquals(routine.owner, this)) routine.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var c in Engine.Running) if (ReferenceEquals(c.owner, this)) c.done = true;
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (Engine.FindMethod(GetType(), methodName, null) is not Engine.Method m || m.param != null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Engine.Invokes.Add(new Engine.Timer { owner = this, name = methodName, method = m, at = Time.t + time, rate = repeatRate });
        }
        public void CancelInvoke()
        {
            foreach (var t in Engine.Invokes) if (ReferenceEquals(t.owner, this)) t.owner = null;
        }
        public void CancelInvoke(string methodName)
        {
            foreach (var t in Engine.Invokes) if (ReferenceEquals(t.owner, this) && t.name == methodName) t.owner = null;
        }
        public bool IsInvoking() => Engine.Invokes.Exists(t => ReferenceEquals(t.owner, this));
        public bool IsInvoking(string methodName) => Engine.Invokes.Exists(t => ReferenceEquals(t.owner, this) && t.name == methodName);
    }
}
