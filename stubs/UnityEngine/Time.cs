// Stands in for Unity's engine: UnityEngine.Time, advanced a fixed 1/30 s by each Engine.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;

		public static float time { get; internal set; }
		public static float deltaTime { get { return Step * timeScale; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}
}
