using UnityEngine;

// The root of a scene, named after it; pages are loaded under it.
public class SceneRoot : MonoBehaviour
{
	// Texts and atlases again, after the dictionary has changed.
	public void UpdateData()
	{
		foreach (UIControllerBase controller in GetComponentsInChildren<UIControllerBase>(true))
		{
			controller.Relocalize();
		}
	}
}
