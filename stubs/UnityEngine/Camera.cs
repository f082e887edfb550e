// Stand-in for the Unity 4 engine's Camera (screen/world arithmetic, no rendering), colliders and Physics raycasts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		public static Camera[] allCameras
		{
			get { return FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); }
		}
		/// <summary>The first enabled camera tagged or named MainCamera; null when there is none, as in Unity.</summary>
		public static Camera main
		{
			get {
				Camera[] all = allCameras;
				return all.FirstOrDefault(c => c.tag == "MainCamera" || c.name == "MainCamera");
			}
		}

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		/// <summary>
		/// Here aspect is read-only and always derived from pixelRect, whereas in Unity it can also
		/// be set to override the screen ratio.
		/// </summary>
		public float aspect { get { Rect p = pixelRect; return p.height == 0 ? 1f : p.width / p.height; } }

		// Half the height of the view at distance d in front of the camera.
		float Half(float d) { return orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * d; }

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = Half(position.z);
			var local = new Vector3((position.x * 2 - 1) * h * aspect, (position.y * 2 - 1) * h, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = Half(local.z);
			if (h == 0) h = 1e-6f;
			return new Vector3((local.x / (h * aspect) + 1) / 2, (local.y / h + 1) / 2, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			position.z = nearClipPlane;
			Vector3 start = ViewportToWorldPoint(position);
			return new Ray(start, orthographic ? transform.forward : start - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// Distance along the ray to the box's surface, or -1 when the ray misses it.
		internal float Hit(Ray ray)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size / 2, max = center + size / 2;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float oi = o[i], di = d[i], lo = min[i], hi = max[i];
				if (Mathf.Abs(di) < 1e-9f) {
					if (oi < lo || oi > hi) return -1;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			return near <= far && near >= 0 ? near : -1;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	/// <summary>Raycasts against the enabled BoxColliders of active objects.</summary>
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (BoxCollider box in Object.FindObjectsOfType(typeof(BoxCollider))) {
				if (!box.enabled || (layerMask & 1 << box.gameObject.layer) == 0) continue;
				float t = box.Hit(ray);
				if (t >= 0 && t <= distance) hits.Add(new RaycastHit { collider = box, point = ray.GetPoint(t), distance = t });
			}
			// This stub sorts the hits nearest first, whereas Unity returns RaycastAll hits in no
			// guaranteed order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}
	}
}
