using System.Collections.Generic;
using UnityEngine;

// The web view of the web view UI; behind it a stand-in of the native view that keeps the URL it shows,
// the pages it went through and its margins on the screen.
public class WebviewLoader : MonoBehaviour
{
	private static readonly List<string> history = new List<string>();

	private int left;
	private int top;
	private int right;
	private int bottom;

	// The page shown (or to be shown by LoadURL(Url)).
	public static string Url { get; set; }

	public static void LoadURL(string url)
	{
		Url = url;
		if (history.Count == 0 || history[history.Count - 1] != url)
		{
			history.Add(url);
		}
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}

	// Back to the page before.
	public void LoadHistoryUrl()
	{
		if (history.Count < 2) return;
		history.RemoveAt(history.Count - 1);
		Url = history[history.Count - 1];
	}

	private void OnDisable()
	{
		history.Clear();
	}
}
