// Stand-in for the Unity 4 engine's Object, GameObject, Component, Behaviour and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object x, Object y) { return Dead(x) || Dead(y) ? Dead(x) && Dead(y) : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !Dead(exists); }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyObject(Object obj) { Engine.Destroy(obj, 0f); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.go;
			if (!ReferenceEquals(go, null)) go.keep = true;
		}

		static IEnumerable<Object> Found(Type type)
		{
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (go.template || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) yield return c;
			}
		}
		public static Object FindObjectOfType(Type type) { return Found(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type) { return Found(type).ToArray(); }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }

		internal Object Copy() { return (Object)MemberwiseClone(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly Transform tr;
		internal bool template, keep, dying, active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			template = Engine.templateDepth > 0;
			tr = (Transform)Attach(new Transform());
			Engine.objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored as the layer here, while Unity accepts only 0 to 31 and reports an
		/// error for other values.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as the tag here, while Unity rejects a tag that is not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !destroyed && active && (ReferenceEquals(tr.parentT, null) || tr.parentT.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.RefreshTree(this);
		}

		internal Component Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
				Debug.LogError("AddComponent: " + componentType + " is not a component type");
				return null;
			}
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = Attach((Component)Activator.CreateInstance(componentType, true));
			Engine.Refresh(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform child in tr.children.ToArray())
				foreach (GameObject go in child.go.Tree()) yield return go;
		}
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Tree().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

		internal bool Receive(string methodName, object value)
		{
			bool any = false;
			if (template || !activeInHierarchy) return false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && Engine.Call(c, methodName, value)) any = true;
			return any;
		}
		static void NoReceiver(bool any, string methodName, SendMessageOptions options)
		{
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName) { SendMessage(methodName, Engine.None, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, Engine.None, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { NoReceiver(Receive(methodName, value), methodName, options); }
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, Engine.None, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, Engine.None, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (GameObject go in Tree().ToList()) any |= go.Receive(methodName, value);
			NoReceiver(any, methodName, options);
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.SceneObjects) {
				if (go.name != parts[0] || !go.activeInHierarchy) continue;
				if (parts.Length == 1) return go;
				Transform t = go.tr.Find(parts[1]);
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, on, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.tr; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public AudioSource audio { get { return go.audio; } }
		public Camera camera { get { return go.camera; } }
		public Collider collider { get { return go.collider; } }
		public Renderer renderer { get { return go.renderer; } }
		public GUIText guiText { get { return go.guiText; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { go.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { go.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled != value) { m_Enabled = value; Engine.Refresh(this); } }
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		/// <summary>Reparents, keeping the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return parentT; }
			set {
				if (ReferenceEquals(value, parentT)) return;
				for (Transform t = value; !ReferenceEquals(t, null); t = t.parentT) if (ReferenceEquals(t, this)) return;
				Vector3 wp = position, wl = lossyScale;
				Quaternion wr = rotation;
				parentT?.children.Remove(this);
				parentT = value;
				value?.children.Add(this);
				position = wp;
				rotation = wr;
				ls = value == null ? wl : Div(wl, value.lossyScale);
				Engine.RefreshTree(go);
			}
		}
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.children.FirstOrDefault(c => c.go.name == part);
				if (t == null) return null;
			}
			return t;
		}

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
		public Vector3 position
		{
			get { return parentT == null ? lp : parentT.TransformPoint(lp); }
			set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? lr : parentT.rotation * lr; }
			set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, position);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			if (parentT != null) position = parentT.InverseTransformPoint(position);
			return Div(Quaternion.Inverse(lr) * (position - lp), ls);
		}
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only one required type can be named here, while Unity's RequireComponent also has two-
		/// and three-type constructors that fill further fields.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
