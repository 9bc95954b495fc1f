// Stand-in for the engine's GameObject: a named, activatable holder of components in the scene hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal Transform m_Transform;
        internal bool m_Active = true, m_Kept, m_Asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_Name = name;
            Attach(m_Transform = new Transform());
            Engine.Objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(GameObject copyOf)
        {
            m_Name = copyOf.m_Name;
            layer = copyOf.layer;
            m_Active = copyOf.m_Active;
            hideFlags = copyOf.hideFlags;
            tag = copyOf.tag;
        }

        void Attach(Component c) { c.m_GameObject = this; components.Add(c); }

        public Transform transform => m_Transform;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                if (!m_Active || m_Destroyed) return false;
                var p = m_Transform.m_Parent;
                return p is null ? !m_Asset : p.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform)) return m_Transform as RectTransform ?? ReplaceTransform();
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) is null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour b)
            {
                Engine.Behaviours.Add(b);
                Engine.Wake(b);
            }
            return c;
        }

        RectTransform ReplaceTransform()
        {
            var old = m_Transform;
            var rt = new RectTransform { m_GameObject = this, lp = old.lp, lr = old.lr, ls = old.ls, m_Parent = old.m_Parent, children = old.children };
            if (old.m_Parent is not null) old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = rt;
            foreach (var ch in rt.children) ch.m_Parent = rt;
            components[components.IndexOf(old)] = rt;
            old.m_Destroyed = true;
            return (RectTransform)(m_Transform = rt);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            if (includeInactive || activeInHierarchy) Walk(this, type, includeInactive, found, true);
            return found.FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<Component>();
            if (includeInactive || activeInHierarchy) Walk(this, typeof(T), includeInactive, found, false);
            return found.Cast<T>().ToArray();
        }
        static bool Walk(GameObject go, Type type, bool inactive, List<Component> found, bool first)
        {
            foreach (var c in go.components)
                if (type.IsInstanceOfType(c)) { found.Add(c); if (first) return true; }
            foreach (var ch in go.m_Transform.children)
                if ((inactive || ch.m_GameObject.m_Active) && Walk(ch.m_GameObject, type, inactive, found, first)) return true;
            return false;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = m_Transform; t is not null; t = t.m_Parent)
                if (t.m_GameObject.activeInHierarchy && t.m_GameObject.GetComponent(type) is Component c) return c;
            return null;
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (var c in components.ToArray())
                    if (c is MonoBehaviour b && !b.m_Destroyed && Engine.FindMethod(b.GetType(), methodName, value) is Engine.Method m)
                    {
                        received = true;
                        Engine.Invoke(b, m, value);
                    }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// Matches the whole object name only, so a name containing '/' is not read as a hierarchy
        /// path as Unity's GameObject.Find does.
        /// </summary>
        public static GameObject Find(string name)
            => Engine.Objects.FirstOrDefault(g => !g.m_Destroyed && g.m_Name == name && g.activeInHierarchy);
    }
}
