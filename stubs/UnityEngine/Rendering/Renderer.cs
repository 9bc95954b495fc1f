// Stand-in for UnityEngine.Renderer and MeshRenderer (materials, per-renderer material copies, world bounds)
// and UnityEngine.Rendering.ShadowCastingMode.
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[0];

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }

        // The first get gives this renderer its own copy of the shared material, as the engine does.
        public Material material { get => Own(0); set => sharedMaterial = value; }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
            set => sharedMaterials = value;
        }
        Material Own(int i)
        {
            if (i >= mats.Length) return null;
            if (mats[i] == null || mats[i].owner == this) return mats[i];
            return mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)", owner = this };
        }

        // World-space box around the MeshFilter's mesh bounds moved by this transform.
        public Bounds bounds
        {
            get
            {
                Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds lb = m.bounds, wb = default;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 p = transform.TransformPoint(c);
                    if (i == 0) wb = new Bounds(p, Vector3.zero); else wb.Encapsulate(p);
                }
                return wb;
            }
        }
    }

    public class MeshRenderer : Renderer { }
}
