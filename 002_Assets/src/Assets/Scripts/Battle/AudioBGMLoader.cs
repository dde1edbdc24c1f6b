/*
 * Plays its clip as battle music through SoundManager with the loop and fade-in flags; without a
 * clip it does nothing.
 */
using UnityEngine;

/// <summary>バトルのBGMを SoundManager で流す</summary>
public class AudioBGMLoader : MonoBehaviour
{
	public AudioClip clip;
	public bool loop = true;
	public bool fadeIn = true;

	public void Play()
	{
		if (clip == null)
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlayBGM(clip, loop, fadeIn);
	}
}
