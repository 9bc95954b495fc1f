// Timed input for the example host: each event fires at a game time and, for held input, is released
// after its hold time. "look" prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
	public class Script
	{
		readonly List<(float time, Action action)> pending = new List<(float, Action)>();

		public void AddLines(IEnumerable<string> lines)
		{
			foreach (string line in lines)
				if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
					Add(line);
		}

		/// <summary>Adds "@T verb args..." (see the usage text).</summary>
		public Script Add(string line)
		{
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length < 2 || !w[0].StartsWith("@"))
				throw new ArgumentException("an event is \"@T verb args\": " + line);
			float t = F(w[0].Substring(1));
			string rest = string.Join(" ", w.Skip(2));
			float Hold(int i) => w.Length > i ? F(w[i]) : 0.1f;
			switch (w[1])
			{
				case "key":
					var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[2]);
					Timed(t, Hold(3), down => Input.SetKey(key, down)); break;
				case "button": Timed(t, Hold(3), down => Input.SetButton(Name(w[2]), down)); break;
				case "axis": Timed(t, Hold(4), down => Input.SetAxis(Name(w[2]), down ? F(w[3]) : 0)); break;
				case "mouse": Timed(t, Hold(3), down => Input.SetMouseButton(int.Parse(w[2]), down)); break;
				case "mousepos": At(t, () => Input.SetMousePosition(new Vector3(F(w[2]), F(w[3]), 0))); break;
				case "pad": Timed(t, Hold(3), down => Rewired.ReInput.SetButton(w[2], down)); break;
				case "padaxis": Timed(t, Hold(4), down => Rewired.ReInput.SetAxis(w[2], down ? F(w[3]) : 0)); break;
				case "click": At(t, () => Click(rest)); break;
				case "type": At(t, () => GUI.Type(rest)); break;
				case "gui": At(t, () => GUI.Click(rest)); break;
				case "look": At(t, Look); break;
				case "userchange": At(t, UserChange); break;
				default: throw new ArgumentException("unknown event: " + line);
			}
			return this;
		}

		public void Apply(float now)
		{
			for (int i = 0; i < pending.Count; i++)
			{
				if (pending[i].time > now)
					continue;
				Action action = pending[i].action;
				pending.RemoveAt(i--);
				action();
			}
		}

		void At(float t, Action action) => pending.Add((t, action));

		void Timed(float t, float hold, Action<bool> set)
		{
			// The release lands a frame before the hold ends, so a press that follows at once is a new press.
			At(t, () => set(true));
			At(t + Math.Max(hold - Host.FrameTime, 0), () => set(false));
		}

		static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		// A button or axis name with a space is written with '_' (Mouse_X).
		static string Name(string s) => s.Replace('_', ' ');

		/// <summary>A pointer click on the active UI object of that name, as the engine's pointer sends it: the
		/// pointer enters it, presses (which selects a selectable), releases, then clicks.</summary>
		public static void Click(string objectName)
		{
			GameObject target = GameObject.Find(objectName);
			if (target == null)
			{
				Debug.LogWarning("click: no active object named " + objectName);
				return;
			}
			ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
			ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		}

		/// <summary>The platform's part of a user change: the user change screen starts loading the new user's save.</summary>
		public static void UserChange()
		{
			var screen = UnityEngine.Object.FindObjectOfType<changexboxuser>();
			if (screen == null)
			{
				Debug.LogWarning("userchange: no user change screen in this scene");
				return;
			}
			screen.StartCoroutine(screen.FadeLast());
		}

		/// <summary>Prints each visible UI text with its object's name, the selection and the active scene.</summary>
		public static void Look()
		{
			Console.WriteLine("---- screen at t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture)
				+ " scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			foreach (var (name, text) in VisibleTexts())
				Console.WriteLine("  " + name + ": " + text.Replace("\n", "\\n"));
			GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
			Console.WriteLine("  selected: " + (selected != null ? selected.name : "none"));
			foreach (string label in GUI.Labels)
				Console.WriteLine("  gui label: " + label.Replace("\n", "\\n"));
		}

		/// <summary>Texts of active, enabled text components not hidden by a transparent canvas group.</summary>
		public static List<(string name, string text)> VisibleTexts()
		{
			var list = new List<(string, string)>();
			foreach (GameObject go in Host.AllGameObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (var text in go.GetComponents<TMPro.TMP_Text>())
					if (text.enabled && !Hidden(go.transform) && !string.IsNullOrEmpty(text.text))
						list.Add((go.name, text.text));
				foreach (var text in go.GetComponents<UnityEngine.UI.Text>())
					if (text.enabled && !Hidden(go.transform) && !string.IsNullOrEmpty(text.text))
						list.Add((go.name, text.text));
			}
			return list;
		}

		static bool Hidden(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && group.alpha <= 0.01f)
					return true;
				if (group != null && group.ignoreParentGroups)
					return false;
			}
			return false;
		}
	}
}
