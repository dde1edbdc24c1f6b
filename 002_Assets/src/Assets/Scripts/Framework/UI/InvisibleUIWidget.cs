using UnityEngine;

// Hides a widget tree by scaling it down instead of deactivating it.
public class InvisibleUIWidget : MonoBehaviour
{
	public bool visible = true;
	public float invisibleScale = 0.0001f;

	private Vector3 scale;
	private bool init;

	private void Awake()
	{
		Init();
		if (!visible) transform.localScale = scale * invisibleScale;
	}

	public void Visible()
	{
		Init();
		visible = true;
		transform.localScale = scale;
	}

	public void Invisible()
	{
		Init();
		visible = false;
		transform.localScale = scale * invisibleScale;
	}

	private void Init()
	{
		if (init) return;
		init = true;
		scale = transform.localScale;
	}
}
