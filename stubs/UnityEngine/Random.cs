// Stands in for Unity's engine: UnityEngine.Random.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random _random = new System.Random();

		// Integers: max exclusive (max itself when min == max); floats: both ends inclusive.
		public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
	}
}
