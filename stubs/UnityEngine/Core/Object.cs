// Stand-in for the engine's base object: identity, engine-style null, destruction, lookup and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextID;
        internal int m_InstanceID = ++s_NextID;
        internal string m_Name = "";
        internal bool m_Destroyed, m_Dying;

        public string name
        {
            get => this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && c.m_GameObject is not null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_InstanceID;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && this == null;

        static bool IsNull(Object o) => o is null || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj)) Engine.DestroyQueue.Add((obj, Time.t + t));
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            // Unity logs a warning and does nothing when the target is not a root object or on
            // one; this stub instead keeps the whole hierarchy by marking its root.
            if (go is not null) go.transform.root.gameObject.m_Kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Find(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Find(type).ToArray();
        static IEnumerable<Object> Find(Type type)
        {
            foreach (var go in Engine.Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);
        public static Object Instantiate(Object original) => Clone(original, null, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);

        // ---- copying ----
        internal Object RawClone() => (Object)MemberwiseClone();
        static readonly Func<object, object> s_Clone = (Func<object, object>)Delegate.CreateDelegate(typeof(Func<object, object>),
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic));
        static readonly Dictionary<Type, bool> s_Deep = new();
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new();

        static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src is null) return CloneAsset(original, map);
            var gos = new List<GameObject>();
            var root = CopyTree(src, map, gos);
            foreach (var g in gos) foreach (var c in g.components) CopyFields(c, c.GetType(), map);
            root.m_Name = src.m_Name + "(Clone)";
            var t = root.transform;
            if (position.HasValue) { t.lp = position.Value; t.lr = rotation; }
            else if (src.transform.parent is not null) { t.lp = src.transform.position; t.lr = src.transform.rotation; t.ls = src.transform.lossyScale; }
            foreach (var g in gos)
            {
                Engine.Objects.Add(g);
                foreach (var c in g.components) if (c is MonoBehaviour b) Engine.Behaviours.Add(b);
            }
            Engine.Activate(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject g, Dictionary<object, object> map, List<GameObject> gos)
        {
            var n = new GameObject(g);
            map[g] = n;
            gos.Add(n);
            foreach (var c in g.components)
            {
                // MemberwiseClone copies every field, including private and NonSerialized ones.
                // Unity's Instantiate carries over only serialized fields and leaves the rest at
                // their initial values.
                var k = (Component)c.RawClone();
                k.m_InstanceID = ++s_NextID;
                k.m_Destroyed = k.m_Dying = false;
                k.m_GameObject = n;
                if (k is MonoBehaviour b) b.awoken = b.enabledState = b.started = b.startQueued = false;
                if (k is Transform tr) { tr.m_Parent = null; tr.children = new List<Transform>(); n.m_Transform = tr; }
                n.components.Add(k);
                map[c] = k;
            }
            foreach (var child in g.transform.children)
            {
                var cc = CopyTree(child.gameObject, map, gos);
                cc.transform.m_Parent = n.transform;
                n.transform.children.Add(cc.transform);
            }
            return n;
        }

        static Object CloneAsset(Object o, Dictionary<object, object> map)
        {
            var t = o.GetType();
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { t }, null);
            Object k;
            if (ctor != null) k = (Object)ctor.Invoke(new object[] { o });
            else
            {
                k = o.RawClone();
                k.m_InstanceID = ++s_NextID;
                k.m_Destroyed = k.m_Dying = false;
                CopyFields(k, t, map);
            }
            k.m_Name = o.m_Name + "(Clone)";
            k.hideFlags = o.hideFlags;
            return k;
        }

        // Fields are copied as the engine's serializer would: objects of the copied hierarchy are remapped to
        // their copies, arrays, lists and serializable classes are copied deeply, other references are shared.
        static void CopyFields(object o, Type t, Dictionary<object, object> map)
        {
            foreach (var f in FieldsOf(t))
            {
                var v = f.GetValue(o);
                var nv = Dup(v, map);
                if (!ReferenceEquals(v, nv) || f.FieldType.IsValueType) f.SetValue(o, nv);
            }
        }

        static object Dup(object v, Dictionary<object, object> map)
        {
            if (v is null) return null;
            if (map.TryGetValue(v, out var r)) return r;
            if (v is Object) return v;
            if (v is Delegate d)
            {
                var parts = d.GetInvocationList();
                for (int i = 0; i < parts.Length; i++)
                    if (parts[i].Target is Object ot && map.TryGetValue(ot, out var nt))
                        parts[i] = Delegate.CreateDelegate(parts[i].GetType(), nt, parts[i].Method);
                return Delegate.Combine(parts);
            }
            var t = v.GetType();
            if (t.IsValueType) { if (NeedsDeep(t)) CopyFields(v, t, map); return v; }
            if (v is Array a)
            {
                var c = (Array)a.Clone();
                map[v] = c;
                if (a.Rank == 1 && NeedsDeep(t.GetElementType()))
                    for (int i = 0; i < c.Length; i++) c.SetValue(Dup(c.GetValue(i), map), i);
                return c;
            }
            var ns = t.Namespace ?? "";
            // Serializable types under System.Collections, such as Dictionary, are deep-copied
            // here, and delegates are rebuilt above. Unity's serializer copies neither.
            if (!t.IsSerializable || (ns == "System" || ns.StartsWith("System.") || ns.StartsWith("Microsoft.")) && !ns.StartsWith("System.Collections")) return v;
            var k = s_Clone(v);
            // Registering the copy in the map keeps shared and cyclic references shared in the
            // clone. Unity's serializer without SerializeReference inlines each reference to a
            // plain class, so two fields pointing at one instance get two separate copies.
            map[v] = k;
            CopyFields(k, t, map);
            return k;
        }

        static bool NeedsDeep(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsPointer) return false;
            if (!t.IsValueType) return true;
            if (s_Deep.TryGetValue(t, out var d)) return d;
            s_Deep[t] = false;
            return s_Deep[t] = FieldsOf(t).Length > 0;
        }

        static FieldInfo[] FieldsOf(Type t)
        {
            if (s_Fields.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var k = t; k != null && k != typeof(object) && k != typeof(Object) && k != typeof(Component) && k != typeof(Behaviour)
                 && k != typeof(MonoBehaviour) && k != typeof(Transform) && k != typeof(GameObject); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (NeedsDeep(f.FieldType)) list.Add(f);
            return s_Fields[t] = list.ToArray();
        }
    }
}
