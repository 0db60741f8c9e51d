// Stands in for Unity's engine: the immediate-mode GUI. Nothing is drawn; the player loop runs one OnGUI
// pass a frame (after LateUpdate), which records its controls in order for the host's screen
// (Engine.GUIControls). A text field takes the keys typed into it for the next pass ('\b' erases), a button
// pressed for the next pass answers true once (Engine.TypeGUI, Engine.PressGUI). GUILayout is never pressed.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption { }

	public static class GUI
	{
		internal static readonly List<string> _drawn = new List<string>();
		internal static readonly Dictionary<int, string> _typed = new Dictionary<int, string>();
		internal static string _pressed;
		internal static int _fields;

		internal static void BeginPass() { _drawn.Clear(); _fields = 0; }
		internal static void EndPass() { _typed.Clear(); _pressed = null; }

		public static bool Button(Rect position, string text)
		{
			_drawn.Add("GUI.Button: " + text);
			if (text != _pressed) return false;
			_pressed = null;
			return true;
		}
		public static void Label(Rect position, string text) { _drawn.Add("GUI.Label: " + text); }
		public static string TextField(Rect position, string text)
		{
			int field = _fields++;
			if (_typed.TryGetValue(field, out string keys))
				foreach (char ch in keys)
					text = ch != '\b' ? text + ch : text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
			_drawn.Add("GUI.TextField " + field + ": " + text);
			return text;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void Space(float pixels) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
	}
}
