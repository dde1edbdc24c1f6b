using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Reserved downloads, fetched in batches with WWW: counts of the batch, the last error.
// An item that fails stays reserved and is fetched again by the next batch.
public class DownloadQueue
{
	// Takes a finished download; returns an error, or null when the item is done.
	private readonly Func<string, WWW, string> onLoaded;
	private readonly Dictionary<string, string> reserved = new Dictionary<string, string>();
	private readonly HashSet<string> running = new HashSet<string>();
	private int reserveCount;
	private int loadedCount;
	private string lastError;

	public DownloadQueue(Func<string, WWW, string> onLoaded)
	{
		this.onLoaded = onLoaded;
	}

	public void Reserve(string key, string url)
	{
		reserved[key] = url;
	}

	public void LoadReserved()
	{
		if (running.Count == 0)
		{
			reserveCount = 0;
			loadedCount = 0;
			lastError = null;
		}
		foreach (KeyValuePair<string, string> item in new List<KeyValuePair<string, string>>(reserved))
		{
			if (!running.Add(item.Key)) continue;
			reserveCount++;
			CoroutineUtility.Instance.StartCoroutine(download(item.Key, item.Value));
		}
	}

	public bool IsLoading()
	{
		return running.Count > 0;
	}

	public int GetReserveCount()
	{
		return reserveCount;
	}

	public int GetLoadedCount()
	{
		return loadedCount;
	}

	public string GetLastError()
	{
		return lastError;
	}

	private IEnumerator download(string key, string url)
	{
		WWW www = new WWW(url);
		yield return www;
		string error = string.IsNullOrEmpty(www.error) ? onLoaded(key, www) : www.error;
		if (error == null)
		{
			reserved.Remove(key);
			loadedCount++;
		}
		else
		{
			lastError = url + ": " + error;
		}
		running.Remove(key);
	}
}
