// Stands in for Unity's engine: UnityEngine.Input. Nothing is down unless Engine.PressKey says so.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<KeyCode> _next = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return _down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return _down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool anyKey { get { return _down.Count > 0; } }
		public static bool anyKeyDown { get { return _down.Count > 0; } }
		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return 0; } }
		public static bool multiTouchEnabled { get; set; }
		public static float GetAxis(string axisName) { return 0f; }
		public static Vector3 acceleration { get { return Vector3.zero; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}
}
