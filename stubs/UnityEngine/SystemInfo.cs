// Stands in for Unity's engine: UnityEngine.SystemInfo (a fixed, plain device).
namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>
		/// Fixed values on every run, unlike Unity, which reports the running device's own.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static string deviceModel { get { return "StandIn Device"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static string processorType { get { return "ARMv7 VFPv3 NEON"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static string graphicsDeviceName { get { return "StandIn GPU"; } }
	}
}
