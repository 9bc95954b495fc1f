// Stand-in for the engine's immediate-mode GUI (UnityEngine.GUI) as OnGUI code calls it, fed by the host:
// GUI.Click(label) presses a Button on the next OnGUI pass, GUI.Type(text) is what the next TextField returns,
// and GUI.Labels lists what Label drew in the last pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly List<string> s_Clicks = new List<string>(), s_PassClicks = new List<string>();
        static List<string> s_Labels = new List<string>();
        static string s_Typed;

        static GUI() { Host.OnReset(() => { s_Clicks.Clear(); s_PassClicks.Clear(); s_Labels = new List<string>(); s_Typed = null; }); }

        // ---- host side ----
        public static void Click(string label) => s_Clicks.Add(label);
        public static void Type(string text) => s_Typed = text;
        // Read between frames: the labels of the last finished OnGUI pass.
        public static IReadOnlyList<string> Labels => s_Labels;

        // Start of a frame: clicks queued since the last frame apply to this pass only; the label list starts over.
        internal static void BeginFrame()
        {
            s_PassClicks.Clear();
            s_PassClicks.AddRange(s_Clicks);
            s_Clicks.Clear();
            s_Labels = new List<string>();
        }

        // ---- game side ----
        public static bool Button(Rect position, string text) => s_PassClicks.Remove(text);
        public static void Label(Rect position, string text) => s_Labels.Add(text);

        public static string TextField(Rect position, string text)
        {
            if (s_Typed == null) return text;
            string typed = s_Typed;
            s_Typed = null;
            return typed;
        }
    }
}
