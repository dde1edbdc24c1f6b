/*
 * Queues textures with TextureListModel.ReserveLoad, then runs the queue as a pre-task on
 * PageSwitchManager with no switch effect. Call AddTexture for each file first, then StartLoad.
 */
using System;
using UnityEngine;

public class BackgroundLoader : MonoBehaviour
{
	private Action _onLoaded;

	public static void AddTexture(string category, string fileName, bool isProtected = false)
	{
		TextureListModel.ReserveLoad(category, fileName, isProtected, false);
	}

	public static void AddTexture(string category, string fileName, Action<TextureModel> onLoaded, bool isProtedted = false)
	{
		TextureListModel.ReserveLoad(category, fileName, onLoaded, isProtedted);
	}

	public static void StartLoad(Action onFinished = null)
	{
		// A null callback is replaced with an empty method, so RunPreTask always gets a delegate.
		if (onFinished == null)
			onFinished = DoNotiong;

		var task = new BackgroundLoadTask();
		task.SetUnloadAssetBundleAll(false);
		task.SetUnloadTextureAll(false, false);
		Singleton<PageSwitchManager>.Instance.RunPreTask(task, onFinished, PageSwitchManager.Effect.PretaskNone);
	}

	private static void DoNotiong()
	{ }

	class BackgroundLoadTask : ConnectionTask
	{ }
}
