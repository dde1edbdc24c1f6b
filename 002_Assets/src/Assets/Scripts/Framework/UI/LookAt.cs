using UnityEngine;

// Keeps the object turned as target is (a sprite facing the camera).
public class LookAt : MonoBehaviour
{
	public Transform target;

	private void LateUpdate()
	{
		if (target != null) transform.rotation = target.rotation;
	}
}
