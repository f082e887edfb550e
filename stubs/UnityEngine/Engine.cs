// Stand-in for the Unity 4 player loop (frames, messages, scene loads, destruction, Instantiate), driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// The host's and tests' driver of the engine. Assets a scene or prefab builder may create directly:
	/// new Texture2D(w, h), new TextAsset(text) or new TextAsset(bytes), AudioClip.Create(name, lengthSamples, channels,
	/// frequency) (silent), new AnimationClip { name = n, length = s } with AddEvent, then Animation.AddClip(clip, n).
	/// </summary>
	public static class Engine
	{
		public static Func<string, string> SceneBuilder;
		public static Func<string, GameObject> PrefabBuilder;
		public static Action<string> Output = Console.WriteLine;
		public static string DataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("BEAT_DATA") ?? "userdata");
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static bool QuitRequested { get; internal set; }

		internal class Pending { public MonoBehaviour owner; public string name; public float at, repeat; public bool cancelled; }
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<string> levels = new List<string>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly List<Tuple<string, bool, AsyncOperation>> loads = new List<Tuple<string, bool, AsyncOperation>>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static int templateDepth, hold;
		static bool atEnd;
		static double nextFrame;

		/// <summary>Live objects (no templates), roots in creation order, each followed by its descendants.</summary>
		public static IEnumerable<GameObject> SceneObjects
		{
			get { return objects.Where(g => !g.template && ReferenceEquals(g.tr.parentT, null)).SelectMany(g => g.Tree()).ToList(); }
		}

		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

		public static void Step()
		{
			// Here a targetFrameRate of zero or below gives 60 frames per second, whereas in Unity
			// -1 means the platform's default rate.
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
			double wait = nextFrame - Time.Real;
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			nextFrame = Math.Max(nextFrame, Time.Real) + 1.0 / fps;
			// Game time advances by exactly one frame period per step here, however long the step
			// took, whereas Unity measures deltaTime from the real time that has passed.
			Time.Advance(1f / fps);
			Input.BeginFrame();
			var now = loads.ToArray();
			loads.Clear();
			foreach (var l in now) Load(l.Item1, l.Item2, l.Item3);
			// No FixedUpdate pass or physics step runs here, unlike Unity, which calls FixedUpdate
			// on its fixed timestep.
			Pass(null);
			Pass("Update");
			RunInvokes();
			RunCoroutines();
			Pass("LateUpdate");
			// Only Layout and Repaint events reach OnGUI here, whereas Unity also sends input
			// events such as mouse and keyboard events to OnGUI.
			foreach (EventType e in new[] { EventType.Layout, EventType.Repaint }) {
				Event.current = new Event { type = e };
				Pass("OnGUI");
			}
			atEnd = true;
			RunCoroutines();
			atEnd = false;
			var due = doomed.Where(d => d.Value <= Time.time).ToList();
			doomed.RemoveAll(d => d.Value <= Time.time);
			foreach (var d in due) DestroyNow(d.Key);
		}

		public static void Run(float seconds)
		{
			double end = Time.Now + seconds;
			while (Time.Now < end) Step();
		}

		public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
		{
			double end = Time.Now + timeoutSeconds;
			while (!condition()) {
				if (Time.Now >= end) return false;
				Step();
			}
			return true;
		}

		/// <summary>Destroys every object (kept and template ones too) and clears the engine's state; for tests.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.Where(g => ReferenceEquals(g.tr.parentT, null)).ToList()) DestroyNow(g);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			loads.Clear();
			Resources.cache.Clear();
			Input.Clear();
			templateDepth = hold = 0;
			QuitRequested = false;
			Time.timeScale = 1f;
			Application.targetFrameRate = -1;
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
			SetScreen(640, 960);
		}

		// Start (msg null), Update, LateUpdate and OnGUI for the enabled components of active objects.
		static void Pass(string msg)
		{
			// Objects are visited in creation order and components in attach order, a fixed order
			// that Unity does not promise across scripts.
			foreach (GameObject go in objects.ToArray()) {
				if (go.template) continue;
				foreach (Component c in go.components.ToArray()) {
					if (!c.on || c.destroyed) continue;
					if (msg != null) {
						if (c.started) Call(c, msg, None);
					} else if (!c.started) {
						c.started = true;
						var routine = Invoke(c, Method(c.GetType(), "Start", None), None) as IEnumerator;
						if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine, null);
					}
				}
			}
		}

		/// <summary>The value of a message sent without one: only a method without parameters receives it.</summary>
		internal static readonly object None = new object();

		internal static MethodInfo Method(Type type, string name, object value)
		{
			if (name == null) return null;
			var key = (type, name);
			MethodInfo[] found;
			if (!methods.TryGetValue(key, out found)) {
				found = new MethodInfo[2];
				for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						int n = m.GetParameters().Length;
						if (m.Name == name && n <= 1 && !m.IsGenericMethodDefinition && found[n] == null) found[n] = m;
					}
				methods[key] = found;
			}
			if (value == None) return found[0];
			Type p = found[1] == null ? null : found[1].GetParameters()[0].ParameterType;
			if (p != null && (value == null ? !p.IsValueType : p.IsInstanceOfType(value))) return found[1];
			return found[0] ?? found[1];
		}

		internal static object Invoke(Component c, MethodInfo m, object value)
		{
			if (m == null) return null;
			try {
				ParameterInfo[] p = m.GetParameters();
				object[] args = null;
				if (p.Length == 1) {
					Type t = p[0].ParameterType;
					args = new[] { value != null && value != None ? value : t.IsValueType ? Activator.CreateInstance(t) : null };
				}
				return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
			} catch (Exception e) {
				Debug.LogException(e);
				return null;
			}
		}

		/// <summary>Calls the named method (no or one parameter) on c; false when c has none.</summary>
		internal static bool Call(Component c, string name, object value)
		{
			MethodInfo m = Method(c.GetType(), name, value);
			Invoke(c, m, value);
			return m != null;
		}

		// Awake on first activation, then OnEnable / OnDisable as c's enabled state changes.
		internal static void Refresh(Component c)
		{
			GameObject go = c.go;
			if (hold > 0 || ReferenceEquals(go, null) || go.template || go.dying || c.destroyed) return;
			if (!c.awoken && go.activeInHierarchy) {
				c.awoken = true;
				Call(c, "Awake", None);
				if (c.destroyed) return;
			}
			bool act = go.activeInHierarchy;
			bool on = act && c.awoken && (!(c is Behaviour) || ((Behaviour)c).enabled);
			if (on != c.on) {
				c.on = on;
				Call(c, on ? "OnEnable" : "OnDisable", None);
			}
			if (!act) (c as MonoBehaviour)?.StopAllCoroutines();
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Refresh(c);
			foreach (Transform t in go.tr.children.ToArray()) RefreshTree(t.go);
		}

		static void EndHold()
		{
			if (--hold > 0) return;
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray()) Refresh(c);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.go.template || !owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more) {
				co.done = true;
				foreach (Coroutine parent in coroutines.ToArray()) if (!parent.done && parent.wait == co && parent.frame < Time.frameCount && !atEnd) Advance(parent);
				return;
			}
			co.wait = co.routine.Current;
			co.frame = Time.frameCount;
			co.atEnd = atEnd;
			var w = co.wait as WaitForSeconds;
			if (w != null) co.until = Time.time + w.seconds;
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame) return atEnd && (co.frame < Time.frameCount || !co.atEnd);
			if (atEnd || co.frame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (co.owner == null || !co.owner.go.activeInHierarchy) co.done = true;
				else if (Ready(co)) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void RunInvokes()
		{
			foreach (Pending p in invokes.ToArray()) {
				if (p.cancelled || Time.time < p.at) continue;
				if (p.owner == null) {
					p.cancelled = true;
					continue;
				}
				if (p.repeat > 0) p.at += p.repeat; else p.cancelled = true;
				Call(p.owner, p.name, None);
			}
			invokes.RemoveAll(p => p.cancelled);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null)) doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			var g = o as GameObject;
			if (g != null) {
				if (g.dying) return;
				g.dying = true;
				foreach (Component c in g.components.ToArray()) Kill(c);
				foreach (Transform t in g.tr.children.ToArray()) DestroyNow(t.go);
				g.tr.parentT?.children.Remove(g.tr);
				g.destroyed = true;
				objects.Remove(g);
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (o is Component) {
				Kill((Component)o);
				((Component)o).go.components.Remove((Component)o);
			} else {
				o.destroyed = true;
			}
		}

		static void Kill(Component c)
		{
			if (c.destroyed) return;
			if (c.on) {
				c.on = false;
				Call(c, "OnDisable", None);
			}
			var mb = c as MonoBehaviour;
			if (mb != null) {
				mb.StopAllCoroutines();
				mb.CancelInvoke();
			}
			if (c.awoken) Call(c, "OnDestroy", None);
			c.destroyed = true;
		}

		internal static void Quit()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c.awoken && !c.destroyed && c is MonoBehaviour) Call(c, "OnApplicationQuit", None);
			QuitRequested = true;
		}

		/// <summary>Application.LoadLevel now: the host's start.</summary>
		public static void LoadScene(string name) { Load(name, false, null); }

		internal static void QueueLoad(string name, bool additive, AsyncOperation op)
		{
			if (!additive) loads.RemoveAll(l => !l.Item2);
			loads.Add(Tuple.Create(name, additive, op));
		}

		static void Load(string name, bool additive, AsyncOperation op)
		{
			var old = additive ? new List<GameObject>() : objects.Where(g => !g.template && !g.keep && ReferenceEquals(g.tr.parentT, null)).ToList();
			string scene = null;
			hold++;
			try {
				scene = SceneBuilder?.Invoke(name);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			if (scene == null) {
				Debug.LogError("Level '" + name + "' couldn't be loaded: the scene table has no such scene");
			} else {
				foreach (GameObject g in old) DestroyNow(g);
				// Level indices are given out in order of first load here, whereas in Unity
				// loadedLevel is the scene's fixed index in the build settings.
				int index = LevelIndex(scene);
				if (index < 0) {
					index = levels.Count;
					levels.Add(scene);
				}
				if (!additive) {
					Application.loadedLevelName = scene;
					Application.loadedLevel = index;
				}
			}
			EndHold();
			if (op != null) op.readyFrame = Time.frameCount;
		}

		static int LevelIndex(string scene) { return levels.FindIndex(l => string.Equals(l, scene, StringComparison.OrdinalIgnoreCase)); }

		internal static Object Prefab(string path)
		{
			if (PrefabBuilder == null) return null;
			templateDepth++;
			try {
				return PrefabBuilder(path);
			} catch (Exception e) {
				Debug.LogException(e);
				return null;
			} finally {
				templateDepth--;
			}
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (ReferenceEquals(src, null)) {
				Object o = original.Copy();
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			hold++;
			try {
				copy = CloneTree(src, null, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
				copy.name = src.name + "(Clone)";
				copy.tr.position = position ?? src.tr.position;
				copy.tr.rotation = position != null ? rotation : src.tr.rotation;
			} finally {
				hold--;
			}
			if (hold == 0) RefreshTree(copy);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name) { layer = src.layer, tag = src.tag, active = src.active };
			map[src] = g;
			map[src.tr] = g.tr;
			g.tr.localPosition = src.tr.localPosition;
			g.tr.localRotation = src.tr.localRotation;
			g.tr.localScale = src.tr.localScale;
			if (parent != null) {
				g.tr.parentT = parent;
				parent.children.Add(g.tr);
			}
			foreach (Component c in src.components)
				if (!(c is Transform)) map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform t in src.tr.children) CloneTree(t.go, g.tr, map);
			return g;
		}

		// The field types Unity serialises: values, strings, engine objects, [Serializable] classes, and arrays or lists of them.
		static bool Serial(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serial(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serial(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		// Copies what Unity serialises (public and [SerializeField] fields), remapping references inside the clone.
		static void CopyFields(object a, object b, Type type, Dictionary<object, object> map, int depth)
		{
			if (depth > 7) return;
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serial(f.FieldType))
						f.SetValue(b, CopyValue(f.GetValue(a), map, depth));
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			object mapped;
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsArray) {
				var a = (Array)v;
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (v is IList) {
				var r = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) r.Add(CopyValue(e, map, depth + 1));
				return r;
			}
			object c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, c, t, map, depth + 1);
			return c;
		}
	}
}
