// Stands in for Unity's engine: UnityEngine.Application (levels, log callback, paths, platform, quit).
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback _logCallback;

		public static void RegisterLogCallback(LogCallback handler) { _logCallback = handler; }
		public static void RegisterLogCallbackThreaded(LogCallback handler) { _logCallback = handler; }

		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }
		public static bool isLoadingLevel { get { return PlayerLoop.PendingLevel != null; } }
		// The load happens at the end of the current frame, as in Unity: non-persistent objects are
		// destroyed, loadedLevelName is set and Engine.OnLoadLevel builds the new scene.
		public static void LoadLevel(string name) { PlayerLoop.PendingLevel = name; }
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }
		public static void LoadLevelAdditive(string name) { PlayerLoop.PendingAdditive.Add(name); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { LoadLevelAdditive(name); return new AsyncOperation(); }

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string absoluteURL { get { return ""; } }
		public static string persistentDataPath { get { return Engine.DataPath; } }
		public static string temporaryCachePath { get { return Engine.DataPath; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string unityVersion { get { return "4.6.0f3"; } }

		public static void OpenURL(string url) { }
		public static void Quit() { Engine.Quit(); }
	}
}
