/*
 * Plays BGM on one AudioSource, and SE or voices on a pool of sources that grows as needed; a
 * source that is not playing is reused first. Init runs lazily on first use, reading the three
 * volumes from PlayerPrefs and adding the BGM source, so each entry point calls it first. BGM
 * fades run in Update on unscaled time, so they continue while the game is paused.
 */
using System.Collections.Generic;
using UnityEngine;

// BGM, SE and voices through AudioSources; the volumes are read from PlayerPrefs, where the settings page keeps them.
public class SoundManager : Singleton<SoundManager>
{
	private const float FADE_TIME = 0.5f;

	private AudioSource bgm;
	private readonly List<AudioSource> seSources = new List<AudioSource>();
	private readonly Dictionary<string, AudioClip> seClips = new Dictionary<string, AudioClip>();
	private SoundVolume volume;
	private bool init;
	/// <summary>
	/// BGM fade level from 0 to 1; the source volume is volume.BGM times this.
	/// </summary>
	private float fade = 1f;
	/// <summary>
	/// +1 when fading in, -1 when fading out, 0 when idle.
	/// </summary>
	private float fadeDirection;

	public SoundVolume VOLUME
	{
		get
		{
			Init();
			return volume;
		}
		set
		{
			Init();
			volume = value;
			applyBgmVolume();
		}
	}

	// The clip keeps playing when it is already the BGM.
	public void PlayBGM(AudioClip clip, bool loop, bool fadeIn = false)
	{
		Init();
		// A clip that is fading out (direction -1) is restarted instead of being kept.
		if (clip == null || (bgm.clip == clip && bgm.isPlaying && fadeDirection >= 0f)) return;
		bgm.clip = clip;
		bgm.loop = loop;
		fade = fadeIn ? 0f : 1f;
		fadeDirection = fadeIn ? 1f : 0f;
		applyBgmVolume();
		bgm.Play();
	}

	public void PlayBGM(string name, bool loop)
	{
		AudioClip clip = AssetbundleListModel.hasAssetBundle("bgm", name)
			? AssetbundleListModel.getAssetBundle<AudioClip>("bgm", name)
			: Resources.Load<AudioClip>("sound/bgm/" + name);
		PlayBGM(clip, loop, true);
	}

	public void StopBGM(bool fadeOut)
	{
		Init();
		if (fadeOut && bgm.isPlaying)
		{
			// Update lowers the fade and stops the source when it reaches zero.
			fadeDirection = -1f;
			return;
		}
		fadeDirection = 0f;
		bgm.Stop();
	}

	public void StopAllSound(bool fadeOut)
	{
		StopBGM(fadeOut);
		StopSE();
	}

	public void PlaySE(string name)
	{
		PlaySE(GetSE(name), 1f, false, false);
	}

	// volume is the clip's, times the SE or voice volume.
	public void PlaySE(AudioClip clip, float volume, bool isVoice, bool loop = false)
	{
		Init();
		if (clip == null) return;
		AudioSource source = seSources.Find(s => !s.isPlaying);
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			seSources.Add(source);
		}
		source.clip = clip;
		source.loop = loop;
		// The volume is fixed when playback starts; later VOLUME changes are applied only to the
		// BGM.
		source.volume = volume * (isVoice ? this.volume.VOICE : this.volume.SE);
		source.Play();
	}

	public void StopSE()
	{
		foreach (AudioSource source in seSources)
		{
			source.Stop();
		}
	}

	public AudioClip GetSE(string name)
	{
		AudioClip clip;
		if (!seClips.TryGetValue(name, out clip))
		{
			clip = Resources.Load<AudioClip>("sound/se/" + name);
			seClips[name] = clip;
		}
		return clip;
	}

	private void Init()
	{
		if (init) return;
		init = true;
		volume.BGM = PlayerPrefs.GetFloat("bgm_value", 0.7f);
		volume.SE = PlayerPrefs.GetFloat("se_value", 0.8f);
		volume.VOICE = PlayerPrefs.GetFloat("voice_value", 1f);
		bgm = gameObject.AddComponent<AudioSource>();
	}

	private void Update()
	{
		if (fadeDirection == 0f) return;
		// A full fade takes FADE_TIME; e.g. at 60 fps, each frame moves fade by about 0.033.
		fade = Mathf.Clamp01(fade + fadeDirection * Time.unscaledDeltaTime / FADE_TIME);
		applyBgmVolume();
		if (fadeDirection < 0f && fade <= 0f)
		{
			fadeDirection = 0f;
			bgm.Stop();
		}
		else if (fadeDirection > 0f && fade >= 1f)
		{
			fadeDirection = 0f;
		}
	}

	private void applyBgmVolume()
	{
		bgm.volume = volume.BGM * fade;
	}
}
