using UnityEngine;

// Two fingers on the screen zoom this orthographic camera between zoomMin and zoomMax.
public class PinchZoom : MonoBehaviour
{
	public float zoomMin = 0.5f;
	public float zoomMax = 2f;

	private float lastDistance;

	private void Update()
	{
		if (Input.touchCount < 2)
		{
			lastDistance = 0f;
			return;
		}
		float d = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
		Camera cam = GetComponent<Camera>();
		if (lastDistance > 0f && d > 0f && cam != null)
		{
			cam.orthographicSize = Mathf.Clamp(cam.orthographicSize * lastDistance / d, zoomMin, zoomMax);
		}
		lastDistance = d;
	}
}
