// Stand-ins for UnityEngine.Graphics (Blit), ScreenCapture and Gizmos. No shaders run here: Blit copies the
// source pixels whatever the material; the screen always shows a blank black frame.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null, -1);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            RenderTexture.active = dest;
            if (dest == null || source == null) return;   // a null destination is the screen
            if (source.px == null) { dest.px = null; return; }
            Color[] d = dest.Pixels;
            for (int y = 0; y < dest.h; y++)
                for (int x = 0; x < dest.w; x++)
                    d[y * dest.w + x] = source.At(x * source.w / dest.w, y * source.h / dest.h);
        }
    }

    public static class ScreenCapture
    {
        static (int w, int h, byte[] png) blank;

        // Writes a PNG of the (blank, black) screen at superSize times the screen size.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int s = Math.Max(1, superSize), w = Screen.width * s, h = Screen.height * s;
            if (blank.png == null || blank.w != w || blank.h != h)
                blank = (w, h, Texture2D.Png(w, h, false, null));
            try { File.WriteAllBytes(filename, blank.png); }
            catch (Exception e) { Debug.LogError("Failed to store screen shot (" + filename + "): " + e.Message); }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
