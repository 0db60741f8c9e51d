// Stands in for Unity's engine: the part of the Unity player that hosts and tests drive.
// Not a Unity API: the one static class beside Unity's API, for the host and the tests.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Engine
	{
		static string _dataPath, _prefsPath;

		// Fired by Application.LoadLevel (at the end of the frame, after the old scene's objects not kept by
		// DontDestroyOnLoad are destroyed) and by LoadLevelAdditive(Async): builds the named scene.
		public static Action<string> OnLoadLevel;

		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string DataPath { get { return _dataPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData"); } set { _dataPath = value; } }
		public static string PlayerPrefsPath { get { return _prefsPath ?? Path.Combine(DataPath, "PlayerPrefs.txt"); } set { _prefsPath = value; PlayerPrefs.Forget(); } }

		// WWW requests not done yet.
		public static int PendingRequests { get { lock (PlayerLoop.Requests) return PlayerLoop.Requests.Count; } }

		// One frame: Time advances 1/30 s (waiting first up to that much real time for a pending WWW).
		public static void Step() { PlayerLoop.Step(); }
		public static void Run(int frames) { for (int i = 0; i < frames; i++) PlayerLoop.Step(); }

		// Destroys every object and clears the engine's state (time, coroutines, invokes, keys, log
		// callback, loaded resources, cached PlayerPrefs, pending level loads).
		public static void Reset() { PlayerLoop.Reset(); }

		public static void Quit() { PlayerLoop.Broadcast("OnApplicationQuit", null); }
		public static void Pause(bool paused) { PlayerLoop.Broadcast("OnApplicationPause", paused); }

		// The key is down (GetKey/GetKeyDown true) during the next frame only.
		public static void PressKey(KeyCode key) { Input._next.Add(key); }

		// The controls the last OnGUI pass drew, in order ("GUI.TextField 0: text", "GUI.Label: text", "GUI.Button: text").
		public static System.Collections.Generic.IEnumerable<string> GUIControls { get { return GUI._drawn; } }
		// Keys for the next pass's n-th text field, a press for its button of that text; false when the last pass drew none.
		public static bool TypeGUI(int field, string keys) { if (field < 0 || field >= GUI._fields) return false; GUI._typed[field] = keys; return true; }
		public static bool PressGUI(string text) { if (!GUI._drawn.Contains("GUI.Button: " + text)) return false; GUI._pressed = text; return true; }
	}
}
