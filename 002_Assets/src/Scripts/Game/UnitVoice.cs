/*
 * Plays a unit's voice clips through one AudioSource added on first use; a new clip replaces the
 * one playing.
 */
using UnityEngine;

// A unit's voices, played at the voice volume, and the sounds of the hits it takes.
public class UnitVoice : MonoBehaviour
{
    public AudioClip damageVoice;
    public AudioClip dieVoice;
    public AudioClip ultraSkillVoice;
    public AudioClip winVoice;

    AudioSource _source;

    void Play(AudioClip clip)
    {
        if (clip == null) {
            return;
        }
        if (_source == null) {
            _source = gameObject.AddComponent<AudioSource>();
        }
        _source.clip = clip;
        // The volume is read at each play, so a changed voice setting applies from the next clip.
        _source.volume = Singleton<SoundManager>.Instance.VOLUME.VOICE;
        _source.Play();
    }

    public void PlayDamageVoice()
    {
        Play(damageVoice);
    }

    public void PlayDieVoice()
    {
        Play(dieVoice);
    }

    public void PlayUltraSkillVoice()
    {
        Play(ultraSkillVoice);
    }

    public void PlayWinVoice()
    {
        Play(winVoice);
    }

    public void StopWinVoice()
    {
        // Stops only when the win voice is the loaded clip, so another voice keeps playing.
        if (_source != null && _source.clip == winVoice) {
            _source.Stop();
        }
    }

    public bool IsPlaying()
    {
        return _source != null && _source.isPlaying;
    }

    public void PlayDamageTypeSound(DamageTypeSetting setting)
    {
        // Hit sounds go through the sound manager's effects, not this source; an empty or null
        // name plays nothing.
        if (!string.IsNullOrEmpty(setting.seName)) {
            Singleton<SoundManager>.Instance.PlaySE(setting.seName);
        }
    }
}
