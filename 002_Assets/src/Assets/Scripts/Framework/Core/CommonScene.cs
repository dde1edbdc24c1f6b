using UnityEngine;

// Quality settings from the menu: "reduce_fx" (fewer effects) and "reduce_fps".
public class CommonScene : MonoBehaviour
{
	public static bool isEffectEnabled
	{
		get { return PlayerPrefs.GetInt("reduce_fx", 0) == 0; }
	}

	// Halves the emission of every particle system under go.
	public static void reduceParticles(GameObject go)
	{
		foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
		{
			ps.emissionRate *= 0.5f;
		}
	}

	private void Start()
	{
		updateQuality();
	}

	public void updateQuality()
	{
		Application.targetFrameRate = PlayerPrefs.GetInt("reduce_fps", 0) > 0 ? 30 : 60;
	}
}
