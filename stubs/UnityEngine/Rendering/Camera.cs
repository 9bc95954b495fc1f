// Stand-in for UnityEngine.Camera: view settings; rendering produces a blank frame of the background colour,
// passed through the image effects (OnRenderImage) of the camera's enabled scripts.
using System.Reflection;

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

        static readonly System.Type[] s_EffectArgs = { typeof(RenderTexture), typeof(RenderTexture) };

        // The frame goes through each image effect in component order, the last one writing the target texture.
        public void Render()
        {
            RenderTexture target = targetTexture;
            if (target == null) return;
            var frame = target;
            foreach (var b in gameObject.GetComponents<MonoBehaviour>())
            {
                var m = b.isActiveAndEnabled ? b.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, s_EffectArgs, null) : null;
                if (m == null) continue;
                if (frame == target) { frame = new RenderTexture(target.width, target.height, 24); frame.Fill(backgroundColor); }
                var dest = new RenderTexture(target.width, target.height, 24);
                try { m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, new object[] { frame, dest }, null); }
                catch (System.Exception e) { Debug.LogException(e, b); }
                frame = dest;
            }
            if (frame == target) target.Fill(backgroundColor);
            else Graphics.Blit(frame, target);
        }
    }
}
