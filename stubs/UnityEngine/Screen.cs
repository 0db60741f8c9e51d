// Stands in for Unity's engine: UnityEngine.Screen (a fixed 640x960 portrait screen) and SleepTimeout.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
