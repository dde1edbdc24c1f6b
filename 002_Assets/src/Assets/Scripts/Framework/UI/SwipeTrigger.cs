/*
 * Sums the drag deltas between press and release. On release, each axis whose sum reaches plus or
 * minus distance adds a direction, so a diagonal drag can report two. Example: with distance 50, a
 * drag of (60, -70) sends DOWN and RIGHT.
 */
using System.Collections.Generic;
using UnityEngine;

// A drag of at least distance pixels sends OnSwipe(the directions) to this object when released.
public class SwipeTrigger : MonoBehaviour
{
	public enum SwipeType
	{
		UP,
		DOWN,
		LEFT,
		RIGHT,
	}

	public float distance = 50f;

	private Vector2 drag;

	private void OnPress(bool pressed)
	{
		if (pressed)
		{
			drag = Vector2.zero;
			return;
		}
		List<SwipeType> types = new List<SwipeType>();
		if (drag.y >= distance) types.Add(SwipeType.UP);
		if (drag.y <= -distance) types.Add(SwipeType.DOWN);
		if (drag.x <= -distance) types.Add(SwipeType.LEFT);
		if (drag.x >= distance) types.Add(SwipeType.RIGHT);
		if (enabled && types.Count > 0)
		{
			SendMessage("OnSwipe", types, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		drag += delta;
	}
}
