using System;
using System.Globalization;
using UnityEngine;

public static class UIControllerUtility
{
	// A battle unit shown in a page: no physics; stopScripts also stops its behaviours.
	public static void SimplifyUnitObject(GameObject unit, bool stopScripts = false)
	{
		foreach (Collider2D c in unit.GetComponentsInChildren<Collider2D>(true))
		{
			c.enabled = false;
		}
		foreach (Rigidbody2D body in unit.GetComponentsInChildren<Rigidbody2D>(true))
		{
			body.isKinematic = true;
		}
		if (!stopScripts) return;
		foreach (MonoBehaviour b in unit.GetComponentsInChildren<MonoBehaviour>(true))
		{
			b.enabled = false;
		}
	}

	public static void CopyToClipBoard(string text)
	{
		NGUITools.clipboard = text;
	}

	// Days since date ("yyyy-MM-dd HH:mm:ss"), the first day counting as 1.
	public static string DiffTimeToStringForDay(string date)
	{
		DateTime from;
		if (!DateTime.TryParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out from)
		    && !DateTime.TryParse(date, out from))
		{
			return "1";
		}
		return ((DateTime.Now.Date - from.Date).Days + 1).ToString();
	}
}
