// Stands in for Unity's engine: StackTraceUtility and Profiler.
using System;

namespace UnityEngine
{
	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return Environment.StackTrace; }
		public static string ExtractStringFromException(object exception) { return exception == null ? "" : exception.ToString(); }
	}

	public static class Profiler
	{
		public static bool enabled { get; set; }
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}
