using UnityEngine;

// Plays audioClip as an SE when the object is tapped.
public class CustomUIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;

	private void OnClick()
	{
		if (enabled && audioClip != null)
		{
			SoundManager.Instance.PlaySE(audioClip, volume, false);
		}
	}
}
