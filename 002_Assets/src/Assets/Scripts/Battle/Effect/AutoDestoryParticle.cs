/*
 * Collects the particle systems under the object at Start and reports finished only when
 * ParticleUtility says each has finished.
 */
using UnityEngine;

/// <summary>パーティクルの放出が終わり、全て消えたら消す</summary>
public class AutoDestoryParticle : AutoDestory
{
	private ParticleSystem[] _particles;

	void Start()
	{
		_particles = GetComponentsInChildren<ParticleSystem>();
	}

	protected override bool IsFinished()
	{
		if (_particles == null)
		{
			// Null before Start runs, so nothing counts as finished yet.
			return false;
		}
		foreach (ParticleSystem p in _particles)
		{
			if (!ParticleUtility.IsFinishedEmitParticles(p))
			{
				return false;
			}
		}
		// With no particle systems found, the loop is skipped and the effect counts as finished at
		// once.
		return true;
	}
}
