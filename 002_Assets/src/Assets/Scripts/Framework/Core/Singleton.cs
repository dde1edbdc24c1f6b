using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	// The one instance in the scene, or a new kept object carrying it.
	public static T Instance
	{
		get
		{
			Object current = instance;
			if (current == null)
			{
				instance = FindObjectOfType(typeof(T)) as T;
				current = instance;
				if (current == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
