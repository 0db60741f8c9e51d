// Stands in for Unity's engine: UnityEngine.Screen (a fixed 640x960 portrait screen) and SleepTimeout.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 960;
		public static float dpi { get { return 326f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool fullScreen { get; set; } = true;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
}
