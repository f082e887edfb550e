// The host's table of the game's scenes and prefabs (engine scene files are not written): each [Scene]
// method builds one scene, named as the method, and each [Prefab] method one prefab. Inspector
// references a table leaves out in the game's own components are filled as Unity's deserialiser would
// leave them: fresh objects carrying the field's type, empty strings, arrays and lists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class SceneAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Method)]
public class PrefabAttribute : Attribute
{
	public readonly string Path;
	public PrefabAttribute(string path) { Path = path; }
}

public static partial class SceneTable
{
	static readonly Dictionary<string, MethodInfo> scenes = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
	static readonly Dictionary<string, MethodInfo> prefabs = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

	public static void Install()
	{
		foreach (MethodInfo m in typeof(SceneTable).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
			if (m.IsDefined(typeof(SceneAttribute))) scenes[m.Name] = m;
			var prefab = m.GetCustomAttribute<PrefabAttribute>();
			if (prefab != null) prefabs[prefab.Path] = m;
		}
		Engine.SceneBuilder = name => {
			MethodInfo m;
			if (!scenes.TryGetValue(name, out m)) return null;
			var before = new HashSet<GameObject>(Engine.SceneObjects);
			m.Invoke(null, null);
			foreach (GameObject go in Engine.SceneObjects.Where(go => !before.Contains(go) && go.transform.parent == null).ToList()) Fill(go, 0);
			return m.Name;
		};
		Engine.PrefabBuilder = path => {
			MethodInfo m;
			if (!prefabs.TryGetValue(path, out m)) return null;
			var go = (GameObject)m.Invoke(null, null);
			Fill(go, 0);
			return go;
		};
	}

	static void Fill(GameObject go, int depth)
	{
		foreach (Component c in go.GetComponents<Component>()) FillFields(c, depth);
		foreach (Transform child in go.transform.Cast<Transform>().ToList()) Fill(child.gameObject, depth);
	}

	static readonly Type[] unspecific = { typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

	static void FillFields(Component c, int depth)
	{
		for (Type t = c.GetType(); t.Assembly == typeof(SceneController).Assembly; t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsNotSerialized || f.GetValue(c) != null) continue;
				Type type = f.FieldType;
				object value = null;
				if (type == typeof(string)) {
					value = "";
				} else if (type.IsArray) {
					value = Array.CreateInstance(type.GetElementType(), 0);
				} else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
					value = Activator.CreateInstance(type);
				} else if (typeof(NGUIExMessageBox).IsAssignableFrom(type)) {
					value = c.transform.root.GetComponentInChildren(type);
				} else if (depth < 2 && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !unspecific.Contains(type))) {
					var child = new GameObject(f.Name);
					child.transform.parent = c.transform;
					value = type == typeof(GameObject) ? child : type == typeof(Transform) ? child.transform : (object)child.AddComponent(type);
					Fill(child, depth + 1);
				} else if (type.IsClass && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) {
					value = Activator.CreateInstance(type);
				}
				if (value != null) f.SetValue(c, value);
			}
		}
	}

	/// <summary>A new object, under parent when one is given, carrying these components.</summary>
	public static GameObject Obj(string name, GameObject parent = null, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		foreach (Type type in components) go.AddComponent(type);
		return go;
	}

	/// <summary>A new child object carrying T.</summary>
	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		var label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string sprite)
	{
		var s = Add<UISprite>(parent, name);
		s.spriteName = sprite;
		return s;
	}

	/// <summary>An NGUIExIndicator: its own sprite shows it off, its child "On" sprite (switched on when lit) on.</summary>
	public static NGUIExIndicator Indicator(GameObject parent, string name, string off, string on)
	{
		var indicator = Add<NGUIExIndicator>(parent, name);
		indicator.gameObject.AddComponent<UISprite>().spriteName = off;
		indicator.indicatorOn = Sprite(indicator.gameObject, "On", on).gameObject;
		return indicator;
	}

	/// <summary>A title in a 60-pixel font that scrolls across once when wider than its 456-unit area (NGUIExUILabelScroll).</summary>
	public static UILabel ScrollLabel(GameObject parent, string name)
	{
		UILabel label = Label(parent, name);
		label.transform.localScale = new Vector3(60f, 60f, 1f);
		label.gameObject.AddComponent<NGUIExUILabelScroll>();
		return label;
	}

	/// <summary>A button: its click sends function to target, as a UIButtonMessage set in the inspector does.</summary>
	public static GameObject Button(GameObject parent, string name, GameObject target, string function)
	{
		var go = Obj(name, parent, typeof(BoxCollider), typeof(UIButton));
		var message = go.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return go;
	}

	/// <summary>A panel that slides up from fromY in duration seconds, reporting to handler (SATransition).</summary>
	public static void SlideIn(GameObject panel, float duration, float fromY, GameObject handler)
	{
		var slide = panel.AddComponent<SATransition>();
		slide.type = SATransition.TransitionType.SlideVertical;
		slide.duration = duration;
		slide.initialPosition = new Vector2(0f, fromY);
		slide.eventHandler = handler;
	}

	/// <summary>
	/// The UI root every scene has: the root with its screen fit (NGUIExScalableUIRoot, or the one given), its camera,
	/// the language, the loading overlay and the message box with its buttons.
	/// </summary>
	public static GameObject UI(string name = "UI Root", Type fit = null)
	{
		var root = Obj(name, null, typeof(UIRoot), fit ?? typeof(NGUIExScalableUIRoot), typeof(NGUIExLocalization));
		var camera = Add<Camera>(root, "Camera");
		camera.tag = "MainCamera";
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		camera.gameObject.AddComponent<UICamera>();
		var loading = Add<NGUIExUILoading>(root, "Loading");
		(loading.tips = Label(loading.gameObject, "Tips")).gameObject.SetActive(false);
		(loading.tipsFrame = Add<UISprite>(loading.gameObject, "TipsFrame")).gameObject.SetActive(false);
		var box = Add<BeatMessageBox>(root, "MessageBox");
		box.messageLabel = Label(box.gameObject, "Message");
		box.closeButton = Button(box.gameObject, "CloseButton", box.gameObject, "OnClose");
		box.startBeatButton = Button(box.gameObject, "StartBeatButton", box.gameObject, "OnStartBeat");
		box.yesButton = Button(box.gameObject, "YesButton", box.gameObject, "OnYes");
		box.noButton = Button(box.gameObject, "NoButton", box.gameObject, "OnNo");
		box.shopButton = Button(box.gameObject, "ShopButton", box.gameObject, "OnShop");
		box.rightCloseButton = Button(box.gameObject, "RightCloseButton", box.gameObject, "OnClose");
		return root;
	}
}
