/*
 * Pause stops the child particle systems that are playing, searching inactive objects too, and
 * remembers them so Resume restarts only those.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>配下のパーティクルを一時停止・再開する(止めた物だけ再開する)</summary>
public class PauseParticle : MonoBehaviour
{
	private readonly List<ParticleSystem> _paused = new List<ParticleSystem>();

	public void Pause()
	{
		foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
		{
			// Systems that are not playing are skipped, so Resume never starts them.
			if (!p.isPlaying)
			{
				continue;
			}
			p.Pause();
			_paused.Add(p);
		}
	}

	public void Resume()
	{
		foreach (ParticleSystem p in _paused)
		{
			if (p != null)
			{
				p.Play();
			}
		}
		// Cleared so a second Resume does nothing.
		_paused.Clear();
	}
}
