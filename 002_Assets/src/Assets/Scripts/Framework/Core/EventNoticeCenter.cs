/*
 * Keeps a list of observers for each event name; each owner holds at most one callback per event,
 * because a second AddObserver replaces the first. PostEvent first drops observers whose Unity
 * owner has been destroyed, then calls the rest in registration order.
 */
using System;
using System.Collections.Generic;

// Named events: observers register a callback, a post calls every live observer's callback.
public class EventNoticeCenter : Singleton<EventNoticeCenter>
{
	private class Observer
	{
		public object owner;
		public Action callback;
	}

	private readonly Dictionary<string, List<Observer>> observers = new Dictionary<string, List<Observer>>();

	public void AddObserver(object owner, Action callback, string eventName)
	{
		List<Observer> list;
		if (!observers.TryGetValue(eventName, out list))
		{
			observers[eventName] = list = new List<Observer>();
		}
		list.RemoveAll(o => o.owner == owner);
		list.Add(new Observer { owner = owner, callback = callback });
	}

	public void PostEvent(string eventName, object sender, object data)
	{
		List<Observer> list;
		if (!observers.TryGetValue(eventName, out list)) return;
		list.RemoveAll(o => o.owner is UnityEngine.Object && (UnityEngine.Object)o.owner == null);
		// Iterates over a copy, so callbacks may add or replace observers while the post is
		// running.
		foreach (Observer o in list.ToArray())
		{
			o.callback();
		}
	}
}
