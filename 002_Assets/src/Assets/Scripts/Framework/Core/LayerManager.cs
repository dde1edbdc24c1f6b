/*
 * Moves a tree of objects to one layer, and blocks or restores UI input behind popups by swapping
 * each UICamera's event mask. DisableBackInput saves the masks of cameras that listen to the
 * default layer and leaves them only the popup layer. EnableBackInput puts the saved masks back.
 * When nothing was saved, it gives the cameras that listen to the default, popup or none layer the
 * given layer alone.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LayerManager
{
	// Cameras whose input DisableBackInput took away.
	private static readonly List<UICamera> blocked = new List<UICamera>();
	private static readonly Dictionary<UICamera, LayerMask> masks = new Dictionary<UICamera, LayerMask>();

	public static void ChangeLayerRecursively(Transform target, int layer)
	{
		target.gameObject.layer = layer;
		foreach (Transform child in target)
		{
			ChangeLayerRecursively(child, layer);
		}
	}

	// Input behind a popup: only the popup layer answers.
	public static void DisableBackInput()
	{
		foreach (UICamera cam in Object.FindObjectsOfType<UICamera>())
		{
			if ((cam.eventReceiverMask.value & (1 << Config.LAYER_DEFAULT)) != 0)
			{
				blocked.Add(cam);
				masks[cam] = cam.eventReceiverMask;
				cam.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			}
		}
	}

	public static void EnableBackInput(int layer = Config.LAYER_DEFAULT)
	{
		int back = (1 << Config.LAYER_DEFAULT) | (1 << Config.LAYER_2DPOPUP) | (1 << Config.LAYER_NONE);
		// Copies are made because the stored lists are cleared before the masks are restored.
		List<UICamera> cameras = new List<UICamera>(blocked);
		Dictionary<UICamera, LayerMask> saved = new Dictionary<UICamera, LayerMask>(masks);
		if (cameras.Count == 0)
		{
			foreach (UICamera cam in Object.FindObjectsOfType<UICamera>())
			{
				if ((cam.eventReceiverMask.value & back) != 0)
				{
					cameras.Add(cam);
				}
			}
		}
		blocked.Clear();
		masks.Clear();
		foreach (UICamera cam in cameras)
		{
			// A camera destroyed since it was blocked is skipped.
			if (cam != null)
			{
				LayerMask mask;
				cam.eventReceiverMask = saved.TryGetValue(cam, out mask) ? mask.value : 1 << layer;
			}
		}
	}
}
