using UnityEngine;

public static class ParticleUtility
{
	// Emission is over and the last particle has died.
	public static bool IsFinishedEmitParticles(ParticleSystem particle)
	{
		return particle == null || !particle.isPlaying;
	}
}
