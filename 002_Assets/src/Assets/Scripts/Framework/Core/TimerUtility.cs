/*
 * Turns remaining-time strings into deadlines and formats the time left until a deadline; a
 * deadline already past counts as zero left.
 */
using System;
using Daldatra;

public class TimerUtility : Singleton<TimerUtility>
{
	// remaining: "HH:mm:ss" from now.
	public DateTime GetLimitDateTime(string remaining)
	{
		TimeSpan span;
		// Text that can't be parsed gives a deadline of now.
		if (!TimeSpan.TryParse(remaining, out span)) span = TimeSpan.Zero;
		return DateTime.Now + span;
	}

	public string GetRemainTimeByFormat(string format, DateTime limit)
	{
		// Formats the span as a time of day on day one, so hours wrap past 24; e.g. 26 hours with
		// HH:mm:ss shows "02:00:00".
		return new DateTime(Remain(limit).Ticks).ToString(format);
	}

	// "n days" while a day or more is left, else the time.
	public string GetRemainDayOrTime(DateTime limit)
	{
		TimeSpan remain = Remain(limit);
		if (remain.Days > 0)
		{
			return string.Format(Localization.getText("text_remain_day"), remain.Days);
		}
		return new DateTime(remain.Ticks).ToString("HH:mm:ss");
	}

	private static TimeSpan Remain(DateTime limit)
	{
		TimeSpan remain = limit - DateTime.Now;
		return remain < TimeSpan.Zero ? TimeSpan.Zero : remain;
	}
}
