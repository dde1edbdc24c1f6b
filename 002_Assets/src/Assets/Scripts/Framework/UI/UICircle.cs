/*
 * Reposition sorts the active children by UIRotationPanelContent.Index, or by child order when a
 * child has none, and spaces them evenly by angle from the front one. Example: with 4 items,
 * radius 300 and the first in front, item 1 is at (300, 0, 300) and item 2 at (0, 0, 600).
 */
using System.Collections.Generic;
using UnityEngine;

// Lays its children out on a circle seen from the front; the released child comes to the front and is
// announced upwards with OnRotationPanelContentSelected (the one before with ...UnSelected).
public class UICircle : MonoBehaviour
{
	public float radius = 300f;
	public bool repositionNow;

	private GameObject selected;

	private void Update()
	{
		if (repositionNow)
		{
			// Resets the flag first, so setting repositionNow lays the children out once, on the
			// next Update.
			repositionNow = false;
			Reposition();
		}
	}

	public void Release(GameObject item)
	{
		if (item == null || item == selected) return;
		GameObject previous = selected;
		selected = item;
		Reposition();
		if (previous != null) notify("OnRotationPanelContentUnSelected", previous);
		notify("OnRotationPanelContentSelected", item);
	}

	public void Reposition()
	{
		List<Transform> items = new List<Transform>();
		Dictionary<Transform, int> order = new Dictionary<Transform, int>();
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			UIRotationPanelContent content = child.GetComponent<UIRotationPanelContent>();
			order[child] = content != null ? content.Index : items.Count;
			items.Add(child);
		}
		items.Sort((a, b) => order[a].CompareTo(order[b]));
		// If the selected object is not among the active children, IndexOf gives -1, and Max
		// treats that as 0.
		int front = selected != null ? items.IndexOf(selected.transform) : 0;
		for (int i = 0; i < items.Count; i++)
		{
			float angle = 2f * Mathf.PI * (i - Mathf.Max(front, 0)) / items.Count;
			items[i].localPosition = new Vector3(Mathf.Sin(angle) * radius, 0f, (1f - Mathf.Cos(angle)) * radius);
		}
	}

	private void notify(string message, GameObject item)
	{
		// Sends to this object and then to each ancestor in turn.
		for (Transform t = transform; t != null; t = t.parent)
		{
			t.gameObject.SendMessage(message, item, SendMessageOptions.DontRequireReceiver);
		}
	}
}
