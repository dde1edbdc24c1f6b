/*
 * Extension and static helpers that create child objects under a parent, reset local transforms,
 * clear children and find the object of a component in the scene. Children created here take the
 * parent's layer.
 */
using UnityEngine;

public static class GameObjectUtility
{
	// An instance of prefab under parent, at the parent's origin and layer.
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			go.transform.parent = parent.transform;
			// Reset runs after parenting, so the pose is relative to the new parent; e.g. a prefab
			// at (5,0,0) ends up at the parent's origin.
			go.Reset();
			go.layer = parent.layer;
		}
		return go;
	}

	// An instance of prefab placed where point is, under parent.
	public static GameObject AddChild(GameObject parent, GameObject prefab, Transform point)
	{
		// Keeps point's world pose, because parenting afterwards preserves world position.
		GameObject go = Object.Instantiate(prefab, point.position, point.rotation) as GameObject;
		if (go != null && parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		return go;
	}

	public static GameObject AddChild(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.Reset();
			go.layer = parent.layer;
		}
		return go;
	}

	public static GameObject AddChild(string name, GameObject parent, GameObject prefab)
	{
		// Goes through the extension above; with a null parent, it returns an unparented instance.
		GameObject go = parent.AddChild(prefab);
		go.name = name;
		return go;
	}

	public static T AddChild<T>(string name, GameObject parent) where T : Component
	{
		return AddChild(name, parent).AddComponent<T>();
	}

	public static void Reset(this GameObject go)
	{
		Transform t = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	public static void ClearChildren(this GameObject go)
	{
		Transform t = go.transform;
		foreach (Transform child in t)
		{
			Object.Destroy(child.gameObject);
		}
		// Destroy takes effect only at the end of the frame, so DetachChildren unparents the
		// children now and childCount drops to 0 at once.
		t.DetachChildren();
	}

	public static GameObject GetACertainComponentAsGameObject<T>() where T : Component
	{
		T component = Object.FindObjectOfType(typeof(T)) as T;
		return component != null ? component.gameObject : null;
	}
}
