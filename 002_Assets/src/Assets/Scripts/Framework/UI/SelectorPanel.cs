/*
 * Pages are the grid's active children, each cellWidth wide. Page i sits at origin.x minus i times
 * cellWidth, where origin is the local position recorded by the first Init. GoIndex, GoLeft,
 * GoRight and the drag snap all go through move, which clamps the index and then either jumps to
 * the page or springs there.
 */
using System;
using UnityEngine;

// A scroll view paged by its grid's cells: Index is the page in view; a drag snaps to the nearest page.
public class SelectorPanel : MonoBehaviour
{
	public float strength = 8f;

	private int index;
	private bool init;
	private Vector3 origin;

	public int Index
	{
		get { return index; }
	}

	private void Start()
	{
		Init();
	}

	public void GoIndex(int index, bool immediate = false)
	{
		move(index, immediate, null);
	}

	public void GoLeft(Action onFinished)
	{
		move(index - 1, false, onFinished);
	}

	public void GoRight(Action onFinished)
	{
		move(index + 1, false, onFinished);
	}

	private void Init()
	{
		if (init) return;
		init = true;
		origin = transform.localPosition;
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		// Sets snap only if no drag-finished callback is set yet, so an existing one is not
		// replaced.
		if (drag != null && drag.onDragFinished == null)
		{
			drag.onDragFinished = snap;
		}
	}

	private void snap()
	{
		float cell = cellSize();
		// Example: with cellWidth 200 and the panel 330 left of origin, 1.65 rounds to page 2.
		if (cell > 0f) move(Mathf.RoundToInt((origin.x - transform.localPosition.x) / cell), false, null);
	}

	private void move(int page, bool immediate, Action onFinished)
	{
		Init();
		// Clamps to 0 through count minus 1. With no active cells the upper bound is also 0.
		index = Mathf.Clamp(page, 0, Mathf.Max(pageCount() - 1, 0));
		Vector3 target = origin - new Vector3(index * cellSize(), 0f, 0f);
		if (immediate)
		{
			Vector3 offset = target - transform.localPosition;
			transform.localPosition = target;
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
			{
				Vector4 clip = panel.clipRange;
				// Shifts the clip range opposite to the move, so the visible window stays put on
				// screen while the content moves under it.
				panel.clipRange = new Vector4(clip.x - offset.x, clip.y - offset.y, clip.z, clip.w);
			}
			if (onFinished != null) onFinished();
			return;
		}
		SpringPanel.Begin(gameObject, target, strength).onFinished = () =>
		{
			if (onFinished != null) onFinished();
		};
	}

	private UIGrid grid()
	{
		return GetComponentInChildren<UIGrid>();
	}

	private float cellSize()
	{
		UIGrid g = grid();
		return g != null ? g.cellWidth : 0f;
	}

	private int pageCount()
	{
		UIGrid g = grid();
		int count = 0;
		if (g == null) return 0;
		foreach (Transform child in g.transform)
		{
			// Counts activeSelf, not activeInHierarchy.
			if (child.gameObject.activeSelf) count++;
		}
		return count;
	}
}
