// Stand-in for the Unity engine: Input, fed by the host (keys, axes, buttons, touches, mouse, accelerometer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	/// <summary>
	/// Only fingerId, position and phase exist here, while Unity's Touch also has deltaPosition,
	/// deltaTime, tapCount and more.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// Only these keys are defined, with the same numeric values as Unity's KeyCode, which has many
	/// more members.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		A = 97, D = 100, H = 104, I = 105, S = 115, W = 119,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Mouse0 = 323,
		JoystickButton0 = 330, JoystickButton1 = 331
	}

	/// <summary>Input state for the current frame. The host feeds it through EngineHost.</summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		private static readonly List<KeyCode> s_queuedDown = new List<KeyCode>();
		private static readonly List<KeyCode> s_queuedUp = new List<KeyCode>();
		private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		private static readonly Dictionary<string, KeyCode> s_buttons = new Dictionary<string, KeyCode>
		{
			{ "Joystick A", KeyCode.JoystickButton0 }
		};
		private static readonly List<Touch> s_queuedTouches = new List<Touch>();
		private static Touch[] s_touches = new Touch[0];
		private static Vector3 s_queuedMouse;
		private static bool s_axesReset;

		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static Vector3 mousePosition { get; private set; }
		public static Vector3 acceleration { get; internal set; }

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		/// <summary>The virtual button "Joystick A" is joystick button 0.</summary>
		public static bool GetButtonDown(string name) { return s_buttons.TryGetValue(name, out KeyCode k) && GetKeyDown(k); }
		/// <summary>An axis is what the host holds it at (EngineHost.SetAxis).</summary>
		public static float GetAxis(string name) { return !s_axesReset && s_axes.TryGetValue(name, out float v) ? v : 0f; }
		/// <summary>Axes read zero until the host feeds new input.</summary>
		public static void ResetInputAxes() { s_axesReset = true; s_held.Clear(); s_down.Clear(); s_up.Clear(); }

		// ---- fed by EngineHost ----
		internal static void QueueKeyDown(KeyCode key) { s_queuedDown.Add(key); s_axesReset = false; }
		internal static void QueueKeyUp(KeyCode key) { s_queuedUp.Add(key); }
		internal static void SetAxis(string name, float value) { if (value == 0f) s_axes.Remove(name); else s_axes[name] = value; s_axesReset = false; }
		internal static void QueueTouch(Touch touch) { s_queuedTouches.Add(touch); s_axesReset = false; }
		internal static void QueueMouse(Vector3 position) { s_queuedMouse = position; }

		/// <summary>At the start of a frame: queued input becomes this frame's state.</summary>
		internal static void BeginFrame()
		{
			s_down.Clear();
			s_up.Clear();
			foreach (KeyCode k in s_queuedDown) if (s_held.Add(k)) s_down.Add(k);
			s_queuedDown.Clear();
			List<KeyCode> ups = s_queuedUp.Where(k => !s_down.Contains(k)).ToList();
			s_queuedUp.RemoveAll(k => ups.Contains(k));
			foreach (KeyCode k in ups) if (s_held.Remove(k)) s_up.Add(k);
			mousePosition = s_queuedMouse;
			List<Touch> frame = new List<Touch>();
			foreach (Touch t in s_queuedTouches.ToArray())
			{
				if (frame.Any(x => x.fingerId == t.fingerId)) continue;
				frame.Add(t);
				s_queuedTouches.Remove(t);
			}
			foreach (Touch t in s_touches)
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled && !frame.Any(x => x.fingerId == t.fingerId))
				{
					Touch n = t;
					n.phase = TouchPhase.Stationary;
					frame.Add(n);
				}
			s_touches = frame.ToArray();
		}

		internal static void Reset()
		{
			s_held.Clear(); s_down.Clear(); s_up.Clear(); s_queuedDown.Clear(); s_queuedUp.Clear(); s_axes.Clear();
			s_queuedTouches.Clear(); s_touches = new Touch[0]; s_axesReset = false; mousePosition = s_queuedMouse = acceleration = Vector3.zero;
		}
	}
}
