// Stands in for Unity's engine: UnityEngine.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random _random = new System.Random();

		public static int seed { set { _random = new System.Random(value); } }
		public static float value { get { return (float)_random.NextDouble(); } }
		// Integers: max exclusive (max itself when min == max); floats: both ends inclusive.
		public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
		public static Vector2 insideUnitCircle
		{
			get { while (true) { var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
		}
		public static Vector3 insideUnitSphere
		{
			get { while (true) { var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
