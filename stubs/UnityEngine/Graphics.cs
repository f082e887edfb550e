// Stand-in for the Unity 4 engine's render data (Mesh, Material, Renderer, GUI; nothing is drawn) and legacy Animation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Render objects hold their data as plain fields and draw nothing, while the legacy Animation
	/// keeps one state per named clip, advances the enabled states in Update by scaled frame time,
	/// and fires the clip events whose times that step passes.
	/// </summary>
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// Any name gives a Shader here, made on first request and reused after, unlike Unity,
		/// which returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			color = source.color;
			name = source.name;
		}
	}

	public sealed class Mesh : Object
	{
		/// <summary>
		/// These arrays are public fields, so editing an element changes the mesh itself, unlike
		/// Unity, whose vertices, normals, uv, triangles and colors getters return copies that must
		/// be assigned back.
		/// </summary>
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];

		public void Clear()
		{
			vertices = normals = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
			colors = new Color[0];
		}
		public void RecalculateNormals()
		{
			var n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3) {
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 f = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				n[a] += f;
				n[b] += f;
				n[c] += f;
			}
			normals = n.Select(v => v.normalized).ToArray();
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
		Mesh own;
		/// <summary>This filter's own copy of sharedMesh, made on first use.</summary>
		public Mesh mesh
		{
			get {
				if (own == null) sharedMesh = own = sharedMesh != null ? (Mesh)Instantiate(sharedMesh) : new Mesh();
				return own;
			}
			set { sharedMesh = own = value; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material own;
		/// <summary>This renderer's own copy of sharedMaterial, made on first use.</summary>
		public Material material
		{
			get {
				if (own == null) sharedMaterial = own = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material((Shader)null);
				return own;
			}
			set { sharedMaterial = own = value; }
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class GUIText : Behaviour
	{
		public string text = "";
		public Material material = new Material((Shader)null);
	}

	public enum EventType { Repaint = 7, Layout = 8 }

	/// <summary>The GUI event OnGUI is called for: each frame a layout event, then a repaint.</summary>
	public sealed class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; internal set; }
	}

	/// <summary>Immediate-mode GUI state; with no renderer, DrawTexture draws nothing.</summary>
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		// Nothing is drawn; the alpha of the last texture drawn, and its frame, are kept for the host's show.
		public static float drawnAlpha { get; private set; }
		public static int drawnFrame { get; private set; } = -1;
		public static void DrawTexture(Rect position, Texture image) { if (image != null) { drawnAlpha = color.a; drawnFrame = Time.frameCount; } }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	/// <summary>A clip animates nothing here; it has a length and events sent to the animated object.</summary>
	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
		public AnimationEvent[] events { get { return m_Events.ToArray(); } }
	}

	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip == null ? 0f : clip.length; } }
	}

	public sealed class Animation : Behaviour
	{
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
		[SerializeField] List<string> m_Names = new List<string>();
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; if (value != null && GetClip(value.name) == null) AddClip(value, value.name); } }
		public void AddClip(AnimationClip clip, string newName)
		{
			m_Clips.Add(clip);
			m_Names.Add(newName);
			states.Remove(newName);
		}
		public AnimationClip GetClip(string name) { int i = m_Names.IndexOf(name); return i < 0 ? null : m_Clips[i]; }

		public AnimationState this[string name]
		{
			get {
				AnimationState s;
				if (name == null) return null;
				if (states.TryGetValue(name, out s)) return s;
				AnimationClip c = GetClip(name);
				if (c == null) return null;
				return states[name] = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
			}
		}
		public bool isPlaying { get { return states.Values.Any(s => s.enabled); } }

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in states.Values) if (o != s) o.enabled = false;
			s.enabled = true;
			return true;
		}
		public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }

		void OnEnable() { if (playAutomatically) Play(); }

		void Update()
		{
			foreach (AnimationState s in states.Values.ToArray()) {
				if (!s.enabled) continue;
				float from = s.time, to = from + Time.deltaTime * s.speed, len = s.length;
				s.time = to;
				foreach (AnimationEvent e in s.clip.events)
					if (e.time >= from && (e.time < to || to >= len && e.time <= len)) Fire(e);
				if (to < len) continue;
				if (s.wrapMode == WrapMode.Loop && len > 0) s.time = to % len;
				else if (s.wrapMode == WrapMode.ClampForever) s.time = len;
				else { s.enabled = false; s.time = 0; }
			}
		}

		// Sends the event to the object's scripts, with the parameter the receiving method takes.
		void Fire(AnimationEvent e)
		{
			bool any = false;
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) {
				var m = Engine.Method(mb.GetType(), e.functionName, null);
				if (m == null) continue;
				var p = m.GetParameters();
				Type t = p.Length == 0 ? null : p[0].ParameterType;
				object v = t == typeof(int) ? e.intParameter : t == typeof(float) ? e.floatParameter : t == typeof(string) ? e.stringParameter
					: t == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter;
				Engine.Invoke(mb, m, v);
				any = true;
			}
			if (!any) Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
		}
	}
}
