/*
 * Current UTC time as whole Unix seconds, narrowed to an int.
 */
using System;

public static class DateTimeUtility
{
	public static int GetUnixTimeStampNow()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
