// Stand-in for the Rewired input system as the scripts call it (ReInput, Player, controllers).
// A plain stand-in of an input device: one virtual gamepad whose actions the host sets with
// ReInput.SetButton / SetAxis / ReleaseAll. A change shows up from the next frame on, and GetButtonDown/Up
// are true only in that frame.
// The joystick records the last vibration asked of it.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class Controller
    {
        internal Controller(ControllerType type, string name) { this.type = type; this.name = name; }

        public ControllerType type { get; }
        public string name { get; }

        public bool GetAnyButtonDown()
        {
            return type == ControllerType.Joystick && ReInput.AnyButtonDown();
        }
    }

    public class Joystick : Controller
    {
        internal Joystick() : base(ControllerType.Joystick, "Virtual Gamepad") { }

        public bool supportsVibration { get { return true; } }

        // Host-side: the last (left, right) motor levels set; zero when stopped.
        public Vector2 LastVibration;

        public void SetVibration(float leftMotorLevel, float rightMotorLevel)
        {
            LastVibration = new Vector2(leftMotorLevel, rightMotorLevel);
        }

        public void StopVibration() { LastVibration = Vector2.zero; }
    }

    public class Player
    {
        internal Player(int id) { this.id = id; }

        public int id { get; }
        public bool isPlaying { get { return true; } }
        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButton(string actionName) { return ReInput.Value(actionName, false) != 0f; }
        public bool GetButtonDown(string actionName) { return GetButton(actionName) && ReInput.Value(actionName, true) == 0f; }
        public bool GetButtonUp(string actionName) { return !GetButton(actionName) && ReInput.Value(actionName, true) != 0f; }
        public float GetAxis(string actionName) { return ReInput.Value(actionName, false); }
        public Vector2 GetAxis2D(string xAction, string yAction) { return new Vector2(GetAxis(xAction), GetAxis(yAction)); }

        public class ControllerHelper
        {
            public IList<Joystick> Joysticks { get { return ReInput.Pads; } }
            public Controller GetLastActiveController() { return ReInput.LastActive; }
        }
    }

    public static class ReInput
    {
        public class PlayerHelper
        {
            readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!players.TryGetValue(playerId, out Player p)) players[playerId] = p = new Player(playerId);
                return p;
            }
        }

        public static PlayerHelper players { get; private set; } = new PlayerHelper();

        internal static readonly Joystick Pad = new Joystick();
        internal static readonly Joystick[] Pads = { Pad };
        static readonly Controller keyboard = new Controller(ControllerType.Keyboard, "Keyboard");

        // Per action: the value before and after its last change, and the frame from which the change is seen.
        class Change { public float before, after; public int frame; }
        static readonly Dictionary<string, Change> actions = new Dictionary<string, Change>();
        static int padFrame = int.MinValue, keyboardFrame = int.MinValue;

        static ReInput()
        {
            Host.OnReset(() => {
                players = new PlayerHelper();
                actions.Clear();
                padFrame = keyboardFrame = int.MinValue;
                Pad.StopVibration();
            });
        }

        // Host-side feed of the virtual gamepad; what is set is seen from the next frame on.
        public static void SetButton(string action, bool pressed) { SetAxis(action, pressed ? 1f : 0f); }

        public static void SetAxis(string action, float value)
        {
            int next = Time.frameCount + 1;
            if (!actions.TryGetValue(action, out Change c)) actions[action] = c = new Change { frame = int.MinValue };
            if (c.frame < next) {
                if (value == c.after) return;
                c.before = c.after;
                c.frame = next;
            }
            c.after = value;
            padFrame = next;
        }

        public static void ReleaseAll()
        {
            foreach (string action in new List<string>(actions.Keys)) SetAxis(action, 0f);
        }

        // Host-side: the keyboard becomes the last active controller (until the pad is used again).
        public static void SetLastActiveKeyboard() { keyboardFrame = Time.frameCount + 1; }

        internal static Controller LastActive
        {
            get {
                int now = Time.frameCount;
                return padFrame <= now && (padFrame > keyboardFrame || keyboardFrame > now) ? Pad : keyboard;
            }
        }

        internal static float Value(string action, bool previousFrame)
        {
            if (!actions.TryGetValue(action, out Change c)) return 0f;
            int frame = Time.frameCount - (previousFrame ? 1 : 0);
            return frame >= c.frame ? c.after : c.before;
        }

        internal static bool AnyButtonDown()
        {
            foreach (Change c in actions.Values) {
                if (c.frame == Time.frameCount && c.after != 0f && c.before == 0f) return true;
            }
            return false;
        }
    }
}
