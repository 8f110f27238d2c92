// Stand-in for UnityEngine.Input: touches, mouse, keys, axes and the gyroscope, set by the host frame by frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; set; } = Quaternion.identity;
		public Vector3 gravity { get; set; } = new Vector3(0f, -1f, 0f);
	}

	public static class Input
	{
		internal static Touch[] s_Touches = new Touch[0];
		internal static Vector3 s_MousePosition;
		internal static readonly bool[] s_Mouse = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3];
		internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static readonly Gyroscope s_Gyro = new Gyroscope();

		/// <summary>As on a device: the first touch also acts as mouse button 0 at its position.</summary>
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButton(int button) { return s_Mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
		/// <summary>
		/// Names are matched against KeyCode names in lower case, so "leftshift" matches but
		/// Unity's "left shift" does not.
		/// </summary>
		public static bool GetKey(string name) { return s_Keys.Any(k => k.ToString().ToLowerInvariant() == name.ToLowerInvariant()); }
		public static bool anyKey { get { return s_Keys.Count > 0 || s_Mouse.Any(b => b) || s_Touches.Length > 0; } }
		/// <summary>
		/// An axis never set reads 0 here, while Unity throws an ArgumentException for an axis name
		/// not set up in the input manager.
		/// </summary>
		public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static Gyroscope gyro { get { return s_Gyro; } }
	}
}
