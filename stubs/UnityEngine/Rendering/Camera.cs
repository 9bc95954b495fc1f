// Stand-in for UnityEngine.Camera: view settings; rendering produces a blank frame of the background colour.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera on an active GameObject named "Main Camera" (GameObject has no tag here).
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Objects)
                    if (go.m_Name == "Main Camera" && !go.m_Destroyed && go.activeInHierarchy)
                        foreach (var c in go.components)
                            if (c is Camera cam && cam.enabled && !cam.m_Destroyed) return cam;
                return null;
            }
        }

        public void Render() => targetTexture?.Fill(backgroundColor);
    }
}
