// Stand-in for the engine's physics queries: Collider, BoxCollider, MeshCollider, RaycastHit, Physics.Raycast
// (ray against oriented boxes and front faces of mesh triangles) and trigger enter messages (AABB overlap).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, this stub has no SphereCollider or CapsuleCollider, and Collider has no
    /// attachedRigidbody, no ClosestPoint and no public Raycast of its own.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The world-space axis-aligned box around the collider.
        public Bounds bounds => LocalBox(out var box) ? WorldAabb(box) : new Bounds(transform.position, Vector3.zero);

        internal virtual bool LocalBox(out Bounds box) { box = default; return false; }
        internal virtual bool Raycast(Vector3 origin, Vector3 dir, float max, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            return false;
        }

        Bounds WorldAabb(Bounds box)
        {
            Vector3 lo = box.min, hi = box.max;
            var b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z)));
            return b;
        }

        internal bool Live => !m_Destroyed && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool LocalBox(out Bounds box) { box = new Bounds(center, size); return true; }

        // Slab test in the collider's local space (the affine map keeps the ray parameter); a ray that starts
        // inside the box does not hit it.
        internal override bool Raycast(Vector3 origin, Vector3 dir, float max, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            Vector3 o = transform.InverseTransformPoint(origin), d = transform.InverseTransformPoint(origin + dir) - o;
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i), di = Get(d, i), a = Get(lo, i), b = Get(hi, i);
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < a || oi > b) return false;
                    continue;
                }
                float t0 = (a - oi) / di, t1 = (b - oi) / di, s = -1f;
                if (t0 > t1) { (t0, t1) = (t1, t0); s = 1f; }
                if (t0 > enter) { enter = t0; axis = i; sign = s; }
                exit = Math.Min(exit, t1);
                if (enter > exit) return false;
            }
            if (axis < 0 || enter < 0f || enter > max) return false;
            distance = enter;
            Vector3 scale = transform.lossyScale;
            Vector3 n = Vector3.zero;
            if (axis == 0) n.x = sign / (scale.x == 0 ? 1 : scale.x);
            else if (axis == 1) n.y = sign / (scale.y == 0 ? 1 : scale.y);
            else n.z = sign / (scale.z == 0 ? 1 : scale.z);
            normal = transform.TransformDirection(n).normalized;
            return true;
        }

        static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }

    /// <summary>
    /// Unlike Unity's MeshCollider, this stub has no convex option.
    /// </summary>
    public class MeshCollider : Collider
    {
        Mesh m_Mesh, m_Baked;
        Vector3[] m_Vertices;
        int[] m_Triangles;
        Bounds m_Box;

        // Without an assigned mesh the collider uses its GameObject's MeshFilter mesh.
        public Mesh sharedMesh
        {
            get
            {
                if (m_Mesh == null && GetComponent<MeshFilter>() is MeshFilter f && f.sharedMesh != null) m_Mesh = f.sharedMesh;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Baked = null; }
        }

        // The mesh is baked (its vertices and triangles copied) when first queried, as the engine bakes on assignment.
        bool Bake()
        {
            var mesh = sharedMesh;
            if (mesh == null) return false;
            if (!ReferenceEquals(mesh, m_Baked))
            {
                m_Vertices = mesh.vertices;
                m_Triangles = mesh.triangles;
                m_Baked = mesh;
                if (m_Triangles.Length > 0) m_Box = new Bounds(m_Vertices[m_Triangles[0]], Vector3.zero);
                foreach (int i in m_Triangles) m_Box.Encapsulate(m_Vertices[i]);
            }
            return m_Triangles.Length > 0;
        }

        internal override bool LocalBox(out Bounds box)
        {
            bool ok = Bake();
            box = m_Box;
            return ok;
        }

        // Möller–Trumbore against every triangle, front faces only (clockwise seen from the ray's side).
        internal override bool Raycast(Vector3 origin, Vector3 dir, float max, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity; normal = Vector3.zero;
            if (!Bake()) return false;
            Vector3 o = transform.InverseTransformPoint(origin), d = transform.InverseTransformPoint(origin + dir) - o;
            int best = -1;
            var v = m_Vertices;
            var t = m_Triangles;
            for (int k = 0; k + 2 < t.Length; k += 3)
            {
                Vector3 a = v[t[k]], e1 = v[t[k + 1]] - a, e2 = v[t[k + 2]] - a;
                Vector3 p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (det < 1e-12f) continue;   // back face or parallel
                Vector3 s = o - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(d, q) / det;
                if (w < 0f || u + w > 1f) continue;
                float dist = Vector3.Dot(e2, q) / det;
                if (dist >= 0f && dist <= max && dist < distance) { distance = dist; best = k; }
            }
            if (best < 0) return false;
            Vector3 w0 = transform.TransformPoint(v[t[best]]);
            normal = Vector3.Cross(transform.TransformPoint(v[t[best + 1]]) - w0, transform.TransformPoint(v[t[best + 2]]) - w0).normalized;
            return true;
        }
    }

    /// <summary>
    /// Unlike Unity's RaycastHit, this stub has no rigidbody, triangleIndex, barycentricCoordinate
    /// or textureCoord.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    /// <summary>
    /// Unlike Unity's Physics, this stub has no RaycastAll, SphereCast, OverlapSphere or gravity.
    /// </summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly HashSet<(Collider, Collider)> s_Touching = new();
        static Physics() { Host.OnReset(s_Touching.Clear); }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            var objects = Engine.Objects;
            for (int i = 0; i < objects.Count; i++)
            {
                var go = objects[i];
                if (go.m_Destroyed || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Collider col && col.enabled && !col.m_Destroyed) yield return col;
            }
        }

        /// <summary>
        /// These overloads always let trigger colliders be hit; Unity's take a
        /// QueryTriggerInteraction argument and otherwise follow Physics.queriesHitTriggers.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask);

        // The nearest hit along the ray within maxDistance among enabled colliders of active objects in the mask.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Colliders(layerMask))
            {
                if (!NearRay(c, origin, dir, best) || !RayHitsBox(c.bounds, origin, dir, best)) continue;
                if (c.Raycast(origin, dir, best, out float dist, out Vector3 normal) && (!found || dist < best))
                {
                    best = dist;
                    found = true;
                    hitInfo = new RaycastHit { m_Collider = c, point = origin + dir * dist, normal = normal, distance = dist };
                }
            }
            return found;
        }

        // A quick test first: the sphere around the collider's box (one point moved instead of eight corners).
        static bool NearRay(Collider c, Vector3 o, Vector3 d, float max)
        {
            if (!c.LocalBox(out Bounds box)) return true;
            float k = 1f;
            for (var t = c.transform; t is not null; t = t.m_Parent)
                k *= Math.Max(Math.Abs(t.ls.x), Math.Max(Math.Abs(t.ls.y), Math.Abs(t.ls.z)));
            float r = box.extents.magnitude * k + 1e-3f;
            Vector3 center = c.transform.TransformPoint(box.center);
            float along = Math.Clamp(Vector3.Dot(center - o, d), 0f, max);
            return (o + d * along - center).sqrMagnitude <= r * r;
        }

        static bool RayHitsBox(Bounds b, Vector3 o, Vector3 d, float max)
        {
            Vector3 lo = b.min, hi = b.max;
            float enter = 0f, exit = max;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float a = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, z = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (Math.Abs(di) < 1e-12f) { if (oi < a - 1e-4f || oi > z + 1e-4f) return false; continue; }
                float t0 = (a - oi) / di, t1 = (z - oi) / di;
                if (t0 > t1) (t0, t1) = (t1, t0);
                enter = Math.Max(enter, t0 - 1e-4f);
                exit = Math.Min(exit, t1 + 1e-4f);
                if (enter > exit) return false;
            }
            return true;
        }

        // After each fixed step: a trigger whose bounds start to overlap another collider's bounds sends
        // OnTriggerEnter to both objects (each gets the other's collider) once, until they part again.
        internal static void SimulateTriggers()
        {
            // Unlike Unity, these messages need no Rigidbody on either object, overlap is judged
            // on world bounding boxes rather than the colliders' shapes, and OnTriggerStay and
            // OnTriggerExit are never sent.
            var all = new List<Collider>(Colliders(AllLayers));
            if (!all.Exists(c => c.isTrigger)) { s_Touching.Clear(); return; }
            var bounds = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++) bounds[i] = all[i].bounds;
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                if (!all[i].isTrigger) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    if (i == j || ReferenceEquals(all[i].gameObject, all[j].gameObject) || (all[j].isTrigger && j < i)) continue;
                    if (!bounds[i].Intersects(bounds[j])) continue;
                    var pair = (all[i], all[j]);
                    now.Add(pair);
                    if (!s_Touching.Contains(pair)) entered.Add(pair);
                }
            }
            s_Touching.Clear();
            s_Touching.UnionWith(now);
            foreach (var (trigger, other) in entered)
            {
                if (trigger.Live) trigger.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                if (other.Live && trigger.Live) other.gameObject.SendMessage("OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
