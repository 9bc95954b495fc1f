// Stand-in for the engine's Input: key, button, axis and mouse state set by the host, with per-frame edges; the
// project's input settings bind keys to the named buttons and axes.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Held state seen by the game this frame; a press and release between two frames still shows for one frame.
        sealed class Edges<T>
        {
            readonly HashSet<T> target = new(), taps = new(), down = new(), up = new();
            HashSet<T> held = new();
            public void Set(T k, bool on) { if (on) { target.Add(k); taps.Add(k); } else target.Remove(k); }
            public void Frame()
            {
                var now = new HashSet<T>(target);
                now.UnionWith(taps);
                taps.Clear();
                down.Clear();
                up.Clear();
                foreach (var k in now) if (!held.Contains(k)) down.Add(k);
                foreach (var k in held) if (!now.Contains(k)) up.Add(k);
                held = now;
            }
            public void Release() { target.Clear(); taps.Clear(); }
            public void Clear() { Release(); held.Clear(); down.Clear(); up.Clear(); }
            public bool Held(T k) => held.Contains(k);
            public bool Down(T k) => down.Contains(k);
            public bool Up(T k) => up.Contains(k);
        }

        static readonly Edges<KeyCode> s_Keys = new();
        static readonly Edges<string> s_Buttons = new();
        static readonly Edges<int> s_Mouse = new();
        static readonly Dictionary<string, float> s_Axes = new();

        // ---- host side ----
        public static void SetKey(KeyCode key, bool down) => s_Keys.Set(key, down);
        public static void SetButton(string name, bool down) => s_Buttons.Set(name, down);
        public static void SetAxis(string name, float value) => s_Axes[name] = value;
        public static void SetMouseButton(int button, bool down) => s_Mouse.Set(button, down);
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void ReleaseAll()
        {
            s_Keys.Release();
            s_Buttons.Release();
            s_Mouse.Release();
            s_Axes.Clear();
        }
        internal static void BeginFrame()
        {
            s_Keys.Frame();
            s_Buttons.Frame();
            s_Mouse.Frame();
        }
        internal static void Reset()
        {
            s_Keys.Clear();
            s_Buttons.Clear();
            s_Mouse.Clear();
            s_Axes.Clear();
            mousePosition = default;
        }

        // ---- game side ----
        public static bool GetKey(KeyCode key) => s_Keys.Held(key);
        public static bool GetKeyDown(KeyCode key) => s_Keys.Down(key);
        public static bool GetKeyUp(KeyCode key) => s_Keys.Up(key);
        // A button set by the host, or the key the project's input settings bind to it (Accelerate: Space).
        static readonly Dictionary<string, KeyCode> s_ButtonKeys = new() { ["Accelerate"] = KeyCode.Space };
        /// <summary>
        /// Unity throws an ArgumentException for a button name not defined in the input settings.
        /// Here an unknown name is simply not held and gives false, and the same holds for the Down
        /// and Up forms.
        /// </summary>
        public static bool GetButton(string buttonName) => s_Buttons.Held(buttonName) || s_ButtonKeys.TryGetValue(buttonName, out var k) && GetKey(k);
        public static bool GetButtonDown(string buttonName) => s_Buttons.Down(buttonName) || s_ButtonKeys.TryGetValue(buttonName, out var k) && GetKeyDown(k);
        public static bool GetButtonUp(string buttonName) => s_Buttons.Up(buttonName) || s_ButtonKeys.TryGetValue(buttonName, out var k) && GetKeyUp(k);
        public static bool GetMouseButton(int button) => s_Mouse.Held(button);
        public static bool GetMouseButtonDown(int button) => s_Mouse.Down(button);
        public static bool GetMouseButtonUp(int button) => s_Mouse.Up(button);
        public static Vector3 mousePosition { get; private set; }

        // An axis set by the host wins; the default Horizontal/Vertical axes also follow the arrow and WASD keys.
        public static float GetAxis(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out var v) && v != 0) return v;
            if (axisName == "Horizontal") return Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S);
            return 0f;
        }
        /// <summary>
        /// In Unity, GetAxis smooths keyboard input by the axis's sensitivity and gravity, while
        /// GetAxisRaw does not. In this stub both return the same unsmoothed value, so a held D key
        /// gives 1 from its first frame. An unknown axis name gives 0 here, where Unity throws.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        static float Keys(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18, JoystickButton19,
    }
}
