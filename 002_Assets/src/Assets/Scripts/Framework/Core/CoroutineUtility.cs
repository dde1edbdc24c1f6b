/*
 * Runs a callback after a wait, measured in scaled seconds, in frames or in real time, using
 * coroutines on the shared singleton object. A null action is allowed; then only the wait happens.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoroutineUtility : Singleton<CoroutineUtility>
{
	public void WaitAndExecute(float seconds, Action action)
	{
		StartCoroutine(waitAndExecute(seconds, action));
	}

	public void WaitOneFrame(Action action)
	{
		WaitFramesAndExecute(1, action);
	}

	public void WaitFramesAndExecute(int frames, Action action)
	{
		StartCoroutine(waitFramesAndExecute(frames, action));
	}

	// Real seconds, also while the game is paused.
	public void WaitIgnoreTimeScaleAndExecute(float seconds, Action action)
	{
		// The deadline is fixed now, and the loop checks it once per frame, so the callback can
		// run up to a frame late.
		StartCoroutine(waitRealtimeAndExecute(Time.realtimeSinceStartup + seconds, action));
	}

	private IEnumerator waitAndExecute(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		if (action != null) action();
	}

	private IEnumerator waitFramesAndExecute(int frames, Action action)
	{
		// With zero or negative frames, the action runs at once, inside the StartCoroutine call.
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}
		if (action != null) action();
	}

	private IEnumerator waitRealtimeAndExecute(float until, Action action)
	{
		while (Time.realtimeSinceStartup < until)
		{
			yield return null;
		}
		if (action != null) action();
	}
}
