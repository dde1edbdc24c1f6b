using System;
using System.Collections;
using UnityEngine;

// Loads a scene, then its first page with the new scene's PageLoader.
public class SceneLoader : Singleton<SceneLoader>
{
	// scene, cached (always false: every load builds the scene anew).
	public event Action<string, bool> OnSceneLoaded;

	public void CleanLoad(string scene, string page, ConnectionTask preTask)
	{
		StartCoroutine(load(scene, page, null, preTask));
	}

	public void CleanLoad(string scene, GameObject prefab, ConnectionTask preTask)
	{
		StartCoroutine(load(scene, null, prefab, preTask));
	}

	private IEnumerator load(string scene, string page, GameObject prefab, ConnectionTask preTask)
	{
		SceneRoot oldRoot = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
		Application.LoadLevel(scene);
		// The level is loaded at the end of a frame; the old scene's root goes with it.
		do
		{
			yield return null;
		}
		while (oldRoot != null);
		if (prefab != null)
		{
			PageLoader.Instance.CleanLoad(prefab, preTask);
		}
		else if (!string.IsNullOrEmpty(page))
		{
			PageLoader.Instance.CleanLoad(page, preTask);
		}
		if (OnSceneLoaded != null)
		{
			OnSceneLoaded(scene, false);
		}
	}
}
