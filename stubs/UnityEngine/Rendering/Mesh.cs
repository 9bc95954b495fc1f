// Stand-in for UnityEngine.Mesh and MeshFilter: vertex/triangle data with bounds and normals recomputation.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] t = new int[0];

        public Vector3[] vertices { get => (Vector3[])v.Clone(); set { v = (Vector3[])value.Clone(); RecalculateBounds(); } }
        /// <summary>
        /// No length check here, unlike Unity, which rejects a normals array whose length differs
        /// from the vertex count.
        /// </summary>
        public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])value.Clone(); }
        /// <summary>
        /// No length check here either, whereas Unity rejects a uv array whose length differs from
        /// the vertex count.
        /// </summary>
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
        public int[] triangles
        {
            get => (int[])t.Clone();
            set
            {
                if (value.Length % 3 != 0 || Array.Exists(value, i => i < 0 || i >= v.Length))
                { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                t = (int[])value.Clone();
                RecalculateBounds();
            }
        }
        public int vertexCount => v.Length;
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (v.Length == 0) { bounds = default; return; }
            var b = new Bounds(v[0], Vector3.zero);
            foreach (var p in v) b.Encapsulate(p);
            bounds = b;
        }

        // Each vertex gets the normalised sum of the (area-weighted) normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var sum = new Vector3[v.Length];
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 f = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
                sum[t[i]] += f; sum[t[i + 1]] += f; sum[t[i + 2]] += f;
            }
            for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
            n = sum;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity's mesh getter hands back a copy of the shared mesh made for this filter; this stub
        /// returns the shared mesh itself, creating an empty one only when there is none.
        /// </summary>
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }
}
