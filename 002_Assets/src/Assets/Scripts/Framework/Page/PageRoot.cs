using System.Collections.Generic;
using UnityEngine;

// The root of a page. PageLoader calls its hooks with the page's pretask as p[0];
// the names of the pages left behind form the page history.
public class PageRoot : MonoBehaviour
{
	// Shown as soon as it is preloaded and left open under every page (the footer menu).
	public bool resident;

	private static readonly List<string> history = new List<string>();
	private static int skipPush;

	protected virtual void onOpen(params object[] p)
	{
	}

	protected virtual void onResume(params object[] p)
	{
	}

	protected virtual void onSuspend()
	{
	}

	protected virtual void onClose()
	{
	}

	internal void Open(ConnectionTask preTask)
	{
		onOpen(new object[] { preTask });
	}

	internal void Resume(ConnectionTask preTask)
	{
		onResume(new object[] { preTask });
	}

	internal void Suspend()
	{
		onSuspend();
	}

	internal void Close()
	{
		onClose();
	}

	// The page left last, or null. onNextPush: instead, the page that the coming page switch
	// leaves is not put on the history (the caller has just gone back to it).
	public static string PopHistory(bool onNextPush = false)
	{
		if (onNextPush)
		{
			skipPush++;
			return null;
		}
		string page = PeekHistory();
		if (page != null)
		{
			history.RemoveAt(history.Count - 1);
		}
		return page;
	}

	public static string PeekHistory()
	{
		return history.Count > 0 ? history[history.Count - 1] : null;
	}

	public static void ClearHistory(bool onNextPush = false)
	{
		history.Clear();
		skipPush = onNextPush ? 1 : 0;
	}

	internal static void PushHistory(string page)
	{
		if (skipPush > 0)
		{
			skipPush--;
			return;
		}
		history.Add(page);
	}
}
