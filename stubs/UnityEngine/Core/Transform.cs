// Stand-in for the engine's Transform and RectTransform: local pose, parent/children, world pose composed through parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform m_Parent;
        internal List<Transform> children = new();

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_Parent is null ? lp : m_Parent.TransformPoint(lp);
            set => lp = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }
        // Under a parent mirrored on an axis (negative lossyScale) a child's turns are mirrored too: the world
        // rotation is the rotation part of the world matrix, the mirror stays in the scale (as lossyScale shows).
        public Quaternion rotation
        {
            get => m_Parent is null ? lr : m_Parent.rotation * Mirror(lr, m_Parent.lossyScale);
            set => lr = m_Parent is null ? value : Mirror(Quaternion.Inverse(m_Parent.rotation) * value, m_Parent.lossyScale);
        }
        static Quaternion Mirror(Quaternion q, Vector3 s)
            => new Quaternion(s.y * s.z < 0 ? -q.x : q.x, s.x * s.z < 0 ? -q.y : q.y, s.x * s.y < 0 ? -q.z : q.z, q.w);
        static Vector3 Signs(Vector3 s) => new Vector3(s.x < 0 ? -1 : 1, s.y < 0 ? -1 : 1, s.z < 0 ? -1 : 1);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent is null ? ls : Vector3.Scale(m_Parent.lossyScale, ls);
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * new Vector3(0, 1, 0);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return m_Parent is null ? v : m_Parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent is not null) p = m_Parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(lr) * (p - lp), ls);
        }
        // Not affected by the scale's size, but by its sign: a mirrored local axis points the mirrored way.
        public Vector3 TransformDirection(Vector3 d) => rotation * Vector3.Scale(Signs(lossyScale), d);
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 d) => Vector3.Scale(Signs(lossyScale), Quaternion.Inverse(rotation) * d);
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
            => position += relativeTo == Space.World ? translation : TransformDirection(translation);

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            if (p is not null && p.IsChildOf(this)) { Debug.LogError("Cannot make " + name + " a child of its own descendant " + p.name); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = m_GameObject.activeInHierarchy;
            m_Parent?.children.Remove(this);
            m_Parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = p is null ? ws : Divide(ws, p.lossyScale);
            }
            Engine.ActiveChanged(m_GameObject, was);
        }
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t is not null; t = t.m_Parent) if (ReferenceEquals(t, p)) return true;
            return false;
        }
        public Transform root { get { var t = this; while (t.m_Parent is not null) t = t.m_Parent; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.m_GameObject.m_Name == part);
                if (t is null) return null;
            }
            return t;
        }
        /// <summary>
        /// Enumerates a snapshot of the children, so reparenting children inside a foreach skips
        /// none of them. Unity's enumerator reads the children by index as it goes.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get => m_AnchorMin; set { var a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => m_AnchorMax; set { var a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get => m_Pivot; set { var a = anchoredPosition; m_Pivot = value; anchoredPosition = a; } }

        // The anchored position is the local position measured from the anchor point inside the parent's rect.
        Vector2 AnchorPoint()
        {
            if (m_Parent is not RectTransform p) return new Vector2(0, 0);
            Rect r = p.rect;
            return new Vector2(r.x + (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x) * r.width,
                               r.y + (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y) * r.height);
        }
        public Vector2 anchoredPosition
        {
            get { var a = AnchorPoint(); return new Vector2(lp.x - a.x, lp.y - a.y); }
            set { var a = AnchorPoint(); lp = new Vector3(a.x + value.x, a.y + value.y, lp.z); }
        }
        public Rect rect
        {
            get
            {
                Vector2 s = sizeDelta;
                if (m_Parent is RectTransform p)
                {
                    Rect r = p.rect;
                    s = new Vector2(s.x + (m_AnchorMax.x - m_AnchorMin.x) * r.width, s.y + (m_AnchorMax.y - m_AnchorMin.y) * r.height);
                }
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }
    }
}
