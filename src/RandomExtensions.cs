/*
 * Shuffles an array in place, swapping each slot, from the end backwards, with a random slot at or
 * before it.
 */
using System;

internal static class RandomExtensions
{
	public static void Shuffle<T>( this System.Random rng, T[] array )
	{
		var n = array.Length;
		while (n > 1)
		{
			var k = rng.Next(n--);
			var temp = array[n];
			array[n] = array[k];
			array[k] = temp;
		}
	}
}
