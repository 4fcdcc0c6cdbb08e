/*
 * Starts the assigned particle system whenever Play is called.
 */
using UnityEngine;

public class BattleTurnIncomeEffect : EngineBehaviour
{
	public ParticleSystem Particle;

	public void Play()
	{
		Particle.Play();
	}
}
