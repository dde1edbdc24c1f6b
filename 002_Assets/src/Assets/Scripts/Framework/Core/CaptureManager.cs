/*
 * Keeps battle captures in two lists, manual and auto, each indexed from 0 in the order the
 * captures are added. StartScreenshot clears both lists and sets the clock that capture_time
 * counts from, so call it when the battle starts. Manual requests are capped at three, counting
 * ones still pending, because a capture waits for the end of the frame before it is added. Each
 * capture is also written to a per-index file under the persistent data path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Battle screenshots: taken by the player (manual) or on achievements (auto), shown on the result page.
public class CaptureManager : Singleton<CaptureManager>
{
	public class CaptureData
	{
		public int index;
		public bool isManual;
		public int achievement_id;
		public int capture_time;
		public string sns_message;
		public Texture2D texture;
		public byte[] binary;
	}

	private const int MAX_MANUAL = 3;

	private readonly List<CaptureData> manualList = new List<CaptureData>();
	private readonly List<CaptureData> autoList = new List<CaptureData>();
	private float startTime;
	/// <summary>
	/// Manual captures requested but not yet added; counting them against MAX_MANUAL stops fast
	/// taps from going over the cap.
	/// </summary>
	private int pending;

	public List<CaptureData> AutoCaptureList
	{
		get { return autoList; }
	}

	public void StartScreenshot()
	{
		CleanCaptureData();
		startTime = Time.time;
	}

	public bool CanTakeManualScreenshot()
	{
		// E.g. two stored and one pending make 3, which is not below 3, so a fourth request is
		// refused.
		return manualList.Count + pending < MAX_MANUAL;
	}

	public void Screenshot_Manual(Action onFinished)
	{
		if (!CanTakeManualScreenshot()) return;
		pending++;
		StartCoroutine(capture(true, 0, null, onFinished));
	}

	public void Screenshot_Auto(int achievementId, string shortMessage, string snsMessage)
	{
		StartCoroutine(capture(false, achievementId, snsMessage, null));
	}

	// The frame as drawn; the stand-in screen has no pixels, so the picture is blank.
	private IEnumerator capture(bool manual, int achievementId, string snsMessage, Action onFinished)
	{
		// Waits until the frame has been fully drawn before building the capture.
		yield return new WaitForEndOfFrame();
		List<CaptureData> list = manual ? manualList : autoList;
		// Released right before the add, with no yield in between, so the total of stored and
		// pending captures never drops while a slot is unfilled.
		if (manual) pending--;
		CaptureData data = new CaptureData
		{
			index = list.Count,
			isManual = manual,
			achievement_id = achievementId,
			capture_time = Mathf.FloorToInt(Time.time - startTime),
			sns_message = snsMessage,
			texture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false),
			binary = new byte[0],
		};
		list.Add(data);
		FileManager.WriteBinary(manual ? GetScreenshotPath_Manual(data.index) : GetScreenshotPath_Auto(data.index), data.binary);
		if (onFinished != null) onFinished();
	}

	public List<CaptureData> GetAllCaptureData()
	{
		// Manual captures come first, then auto captures.
		List<CaptureData> all = new List<CaptureData>(manualList);
		all.AddRange(autoList);
		return all;
	}

	public Texture2D GetScreenshot_Manual(int index)
	{
		return manualList[index].texture;
	}

	public byte[] GetScreenshotBinary_Manual(int index)
	{
		return manualList[index].binary;
	}

	public byte[] GetScreenshotBinary_Auto(int index)
	{
		return autoList[index].binary;
	}

	public string GetScreenshotPath_Manual(int index)
	{
		return FileManager.GetPersistentDataPath("screenshot/manual_" + index + ".png");
	}

	public string GetScreenshotPath_Auto(int index)
	{
		return FileManager.GetPersistentDataPath("screenshot/auto_" + index + ".png");
	}

	public void CleanCaptureData()
	{
		manualList.Clear();
		autoList.Clear();
	}
}
