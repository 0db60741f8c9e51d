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
		public static bool GetMouseButtonDown(int button) { return _down.Contains(KeyCode.Mouse0 + button); }
		/// <summary>
		/// Always zero here, unlike Unity, which gives the pointer's position in pixels.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}
}
