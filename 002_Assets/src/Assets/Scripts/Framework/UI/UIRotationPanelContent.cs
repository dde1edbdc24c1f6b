using UnityEngine;

// An item of a UICircle: a tap brings it to the front; a swipe brings the next or previous one.
public class UIRotationPanelContent : MonoBehaviour
{
	// Locked items do not come forward.
	public bool active = true;
	public GameObject PreviousItem;
	public GameObject NextItem;

	/// <summary>
	/// Summed x drag over one press that counts as a swipe.
	/// </summary>
	private const float SWIPE = 50f;

	private int index;
	private Vector2 drag;

	public int Index
	{
		get { return index; }
	}

	public void Init(int index)
	{
		this.index = index;
		UICircle circle = NGUITools.FindInParents<UICircle>(gameObject);
		// The circle lays its items out again after an index change.
		if (circle != null) circle.repositionNow = true;
	}

	private void OnClick()
	{
		if (active) release(gameObject);
	}

	private void OnPress(bool pressed)
	{
		if (pressed)
		{
			drag = Vector2.zero;
		}
		else if (Mathf.Abs(drag.x) >= SWIPE)
		{
			// A drag to the left brings NextItem, to the right PreviousItem.
			GameObject target = drag.x < 0f ? NextItem : PreviousItem;
			UIRotationPanelContent content = target != null ? target.GetComponent<UIRotationPanelContent>() : null;
			// A target without the component is released anyway; a locked one is not.
			if (content == null || content.active) release(target);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		drag += delta;
	}

	private void release(GameObject item)
	{
		UICircle circle = NGUITools.FindInParents<UICircle>(gameObject);
		if (circle != null && item != null) circle.Release(item);
	}
}
