using UnityEngine;

public static class RandomUtility
{
	// True with the given chance (0 to 1), as the battle's probabilities are given.
	public static bool IsHitPercent(float percent)
	{
		return Random.value < percent;
	}
}
