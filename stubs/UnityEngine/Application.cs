// Stands in for Unity's engine: UnityEngine.Application (levels, log callback, paths, platform, quit).

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback _logCallback;

		public static void RegisterLogCallback(LogCallback handler) { _logCallback = handler; }

		public static string loadedLevelName { get; internal set; } = "";
		// The load happens at the end of the current frame, as in Unity: non-persistent objects are
		// destroyed, loadedLevelName is set and Engine.OnLoadLevel builds the new scene.
		public static void LoadLevel(string name) { PlayerLoop.PendingLevel = name; }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { PlayerLoop.PendingAdditive.Add(name); return new AsyncOperation(); }

		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string absoluteURL { get { return ""; } }
		public static string persistentDataPath { get { return Engine.DataPath; } }

		public static void OpenURL(string url) { }
		public static void Quit() { Engine.Quit(); }
	}
}
