using System.Collections.Generic;
using UnityEngine;

// UICenterOnChild that also centers a given child, or one by its place in the list.
public class CustomUICenterOnChild : UICenterOnChild
{
	public void OnDragFinished()
	{
		if (enabled) Recenter();
	}

	// The index-th shown child, in the order the list shows them.
	public void Recenter(int index)
	{
		if (mDrag == null) Recenter();
		if (mDrag == null) return;
		bool vertical = mDrag.scale.x == 0f;
		List<Transform> items = new List<Transform>();
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeInHierarchy) items.Add(child);
		}
		items.Sort((a, b) => vertical ? b.localPosition.y.CompareTo(a.localPosition.y) : a.localPosition.x.CompareTo(b.localPosition.x));
		if (index >= 0 && index < items.Count)
		{
			CenterOn(items[index]);
		}
	}

	public void Recenter(Transform target)
	{
		if (mDrag == null) Recenter();
		if (mDrag != null && target != null) CenterOn(target);
	}
}
