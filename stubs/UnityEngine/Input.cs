// Stand-in for the Unity 4 engine's Time, Input (fed by the host) and Screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		/// <summary>Wall-clock seconds, by which frames are paced.</summary>
		internal static double Real { get { return clock.Elapsed.TotalSeconds; } }
		/// <summary>
		/// The game's unscaled clock: each frame adds one frame's length at the target rate, however long the machine
		/// took for it (as with Unity's Time.captureFramerate), so a busy machine slows the game but changes no result.
		/// </summary>
		internal static double Now { get; private set; }

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)Now; } }

		/// <summary>The next frame's clock, one frame of dt seconds later.</summary>
		internal static void Advance(float dt)
		{
			Now += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 960;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		internal Touch(int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime, TouchPhase phase, int tapCount) : this()
		{
			this.tapCount = tapCount;
			this.fingerId = fingerId;
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.deltaTime = deltaTime;
			this.phase = phase;
		}
		public int fingerId { get; private set; }
		public Vector2 position { get; private set; }
		public Vector2 deltaPosition { get; private set; }
		public float deltaTime { get; private set; }
		public int tapCount { get; private set; }
		public TouchPhase phase { get; private set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
	}

	/// <summary>Keys and touches as the host sets them, turned into per-frame edges and phases.</summary>
	public static class Input
	{
		class Finger { public int id, taps; public Vector2 pos, last; public bool live, released; }
		static readonly Dictionary<int, KeyValuePair<float, int>> lastTap = new Dictionary<int, KeyValuePair<float, int>>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), hit = new HashSet<KeyCode>();
		static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
		static readonly List<Finger> fingers = new List<Finger>();
		static Touch[] frame = new Touch[0];
		static Vector3 mouse;

		public static void SetKey(KeyCode key, bool down)
		{
			if (down) {
				held.Add(key);
				hit.Add(key);
			} else {
				held.Remove(key);
			}
		}

		/// <summary>Begins a touch of this finger, or moves it (screen pixels, origin bottom left).</summary>
		public static void SetTouch(int fingerId, float x, float y)
		{
			Finger f = fingers.FirstOrDefault(t => t.id == fingerId && !t.released);
			if (f == null) fingers.Add(f = new Finger { id = fingerId });
			f.pos = new Vector2(x, y);
		}

		public static void ReleaseTouch(int fingerId)
		{
			foreach (Finger f in fingers) if (f.id == fingerId) f.released = true;
		}

		internal static void Clear()
		{
			held.Clear();
			hit.Clear();
			now.Clear();
			before.Clear();
			fingers.Clear();
			lastTap.Clear();
			frame = new Touch[0];
		}

		internal static void BeginFrame()
		{
			before = now;
			now = new HashSet<KeyCode>(held);
			now.UnionWith(hit);
			hit.Clear();
			var list = new List<Touch>();
			foreach (Finger f in fingers.ToArray()) {
				TouchPhase phase;
				if (!f.live) {
					f.live = true;
					f.last = f.pos;
					KeyValuePair<float, int> tap;
					f.taps = lastTap.TryGetValue(f.id, out tap) && Time.realtimeSinceStartup - tap.Key < 0.3f ? tap.Value + 1 : 1;
					phase = TouchPhase.Began;
				} else if (f.released) {
					fingers.Remove(f);
					lastTap[f.id] = new KeyValuePair<float, int>(Time.realtimeSinceStartup, f.taps);
					phase = TouchPhase.Ended;
				} else {
					phase = f.pos != f.last ? TouchPhase.Moved : TouchPhase.Stationary;
				}
				list.Add(new Touch(f.id, f.pos, f.pos - f.last, Time.deltaTime, phase, f.taps));
				f.last = f.pos;
				if (f.id == 0) mouse = f.pos;
			}
			frame = list.ToArray();
		}

		public static bool GetKey(KeyCode key) { return now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !before.Contains(key); }

		public static int touchCount { get { return frame.Length; } }
		public static Touch GetTouch(int index) { return frame[index]; }

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && frame.Any(t => t.fingerId == 0 && t.phase != TouchPhase.Ended); }
	}
}
