/*
 * Array helpers: a null-or-empty test and a shuffle that returns a copy.
 */
using UnityEngine;

public static class ArrayUtility
{
	public static bool IsNullOrEmpty<T>(T[] array)
	{
		return array == null || array.Length == 0;
	}

	// A shuffled copy.
	public static T[] Shuffle<T>(T[] array)
	{
		if (array == null) return null;
		T[] result = (T[])array.Clone();
		// Fisher-Yates: each slot from the end swaps with a random index at or below it, and the
		// int Random.Range excludes its upper bound, hence i + 1.
		for (int i = result.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T t = result[i];
			result[i] = result[j];
			result[j] = t;
		}
		return result;
	}
}
