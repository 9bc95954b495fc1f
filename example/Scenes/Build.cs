// What every scene builder shares: plain objects, UI parts and blank placeholders for art, and the
// framework's object "LanleLiaManager" with its managers.
using System;
using FMODUnity;
using LanleLia.Controller;
using LanleLia.Graphics;
using LanleLia.Online.Trophy;
using LanleLia.Online.User;
using LanleLia.Save;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class Build
	{
		/// <summary>A GameObject under parent (null: the scene root), with these components added.</summary>
		public static GameObject Obj(string name, Transform parent = null, params Type[] components)
		{
			var go = new GameObject(name);
			if (parent != null)
				go.transform.SetParent(parent, false);
			foreach (Type type in components)
				go.AddComponent(type);
			return go;
		}

		/// <summary>A UI object (with a RectTransform) under parent.</summary>
		public static GameObject Ui(string name, Transform parent, params Type[] components)
		{
			var go = new GameObject(name, typeof(RectTransform));
			if (parent != null)
				go.transform.SetParent(parent, false);
			foreach (Type type in components)
				go.AddComponent(type);
			return go;
		}

		public static T Ui<T>(string name, Transform parent) where T : Component
			=> Ui(name, parent, typeof(T)).GetComponent<T>();

		public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
		{
			var label = Ui<TextMeshProUGUI>(name, parent);
			label.text = text;
			label.font = Font;
			return label;
		}

		/// <summary>A panel: a CanvasGroup, hidden until the scripts show it.</summary>
		public static CanvasGroup Group(string name, Transform parent, float alpha = 0)
		{
			var group = Ui<CanvasGroup>(name, parent);
			group.alpha = alpha;
			group.interactable = alpha > 0;
			group.blocksRaycasts = alpha > 0;
			return group;
		}

		public static Image Image(string name, Transform parent)
		{
			var image = Ui<Image>(name, parent);
			image.sprite = Sprite(name);
			return image;
		}

		public static readonly TMP_FontAsset Font = new TMP_FontAsset { name = "placeholder font" };

		/// <summary>Blank placeholders for art.</summary>
		public static Sprite Sprite(string name) => new Sprite { name = name };

		public static Texture2D Texture(string name) => new Texture2D(4, 4) { name = name };

		public static Material Material(string name, Color? color = null)
			=> new Material(Shader.Find("Standard")) { name = name, color = color ?? UnityEngine.Color.white };

		public static StudioEventEmitter Emitter(string name, Transform parent, string eventPath)
		{
			var emitter = Obj(name, parent, typeof(StudioEventEmitter)).GetComponent<StudioEventEmitter>();
			emitter.Event = eventPath;
			return emitter;
		}

		/// <summary>The framework's object, kept across scenes, with the managers the scripts fetch from it.</summary>
		public static GameObject LanleLiaManager()
		{
			var manager = Obj("LanleLiaManager");
			manager.SetActive(false);
			manager.AddComponent<DontDestroy>();
			manager.AddComponent<SaveManager>();
			var controllers = manager.AddComponent<ControllerManager>();
			controllers.prefabReWired = Host.Prefab(new GameObject("Rewired Input Manager"));
			controllers.vibrate_animCurvePreset = AnimationCurve.Linear(0, 1, 1, 0);
			manager.AddComponent<ValroNexInput>();
			var icons = manager.AddComponent<IconManager>();
			icons.name_icons = new[] { "Cross", "Circle", "Square", "Triangle" };
			icons.xboxIcons = Array.ConvertAll(icons.name_icons, Sprite);
			manager.AddComponent<TrophyManager>();
			manager.AddComponent<ValroNexEpicManager>();
			manager.AddComponent<UserManager>();
			manager.AddComponent<GraphicsManager>();
			manager.SetActive(true);
			return manager;
		}
	}
}
