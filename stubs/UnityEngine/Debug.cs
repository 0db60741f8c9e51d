// Stands in for Unity's engine: UnityEngine.Debug. Writes to the console (standard error, so standard
// output stays the host's) and hands every entry to Application.RegisterLogCallback's callback.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>
		/// This is always true here; Unity gives false in non-development player builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(message, LogType.Log); }
		/// <summary>
		/// The context object is ignored here; Unity's editor console uses it to highlight that
		/// object.
		/// </summary>
		public static void Log(object message, Object context) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogError(object message, Object context) { Write(message, LogType.Error); }
		public static void LogException(Exception exception) { Emit(exception.GetType().Name + ": " + exception.Message, exception.ToString(), LogType.Exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		static void Write(object message, LogType type) { Emit(message == null ? "Null" : message.ToString(), Application._logCallback == null ? "" : Environment.StackTrace, type); }

		internal static void Emit(string condition, string stackTrace, LogType type)
		{
			Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + condition);
			Application.LogCallback cb = Application._logCallback;
			if (cb == null) return;
			try { cb(condition, stackTrace, type); }
			catch (Exception e) { Console.Error.WriteLine("Exception in log callback: " + e); }
		}
	}
}
