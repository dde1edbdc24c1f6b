using UnityEngine;

public static class RandomUtility
{
	// True with the given chance in percent.
	public static bool IsHitPercent(float percent)
	{
		return Random.Range(0f, 100f) < percent;
	}
}
