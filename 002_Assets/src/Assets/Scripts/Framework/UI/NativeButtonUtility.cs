/*
 * Keeps one handler per key type, and each Regist replaces the previous one, so the last
 * registration wins. Update polls Escape every frame and calls the handler only when its owner is
 * active in the hierarchy, its callback is set, and UICustomButtonMessage.noMessage is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The device's keys (the Android back key): the last handler registered answers, while its owner is shown.
public class NativeButtonUtility : Singleton<NativeButtonUtility>
{
	public enum buttonType
	{
		Escape,
	}

	private class Handler
	{
		public GameObject owner;
		public Action callback;
	}

	private readonly Dictionary<buttonType, Handler> handlers = new Dictionary<buttonType, Handler>();

	public void Regist(GameObject owner, buttonType type, Action callback)
	{
		handlers[type] = new Handler { owner = owner, callback = callback };
	}

	/// <summary>
	/// Returns the callback whatever the owner's state is.
	/// </summary>
	public Action getEscapeEvent()
	{
		Handler handler;
		return handlers.TryGetValue(buttonType.Escape, out handler) ? handler.callback : null;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			press(buttonType.Escape);
		}
	}

	private void press(buttonType type)
	{
		Handler handler;
		if (UICustomButtonMessage.noMessage || !handlers.TryGetValue(type, out handler)) return;
		if (handler.owner == null || !handler.owner.activeInHierarchy || handler.callback == null) return;
		handler.callback();
	}
}
