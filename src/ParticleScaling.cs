/*
 * Scales a particle effect's start size, start speed and gravity by its object's world scale
 * before playing it. Awake records the unscaled values of the system on this object and of every
 * system beneath it. Play then multiplies each recorded value by the average of the three lossy
 * scale axes.
 */
using UnityEngine;

public class ParticleScaling : EngineBehaviour {
    public UnityEngine.ParticleSystem ParticleSystem { get; private set; }
	public UnityEngine.ParticleSystem[] ChildParticleSystems { get; private set; }

	private float baseSize, baseSpeed, baseGravity;
	private float[] childBaseSizes, childBaseSpeeds, childBaseGravities;

	private void Awake() {
		ParticleSystem = GetComponent<UnityEngine.ParticleSystem>();
		ChildParticleSystems = GetComponentsInChildren<UnityEngine.ParticleSystem>();
		if (ParticleSystem != null) {
			baseSize = ParticleSystem.startSize;
			baseSpeed = ParticleSystem.startSpeed;
			baseGravity = ParticleSystem.gravityModifier;
		}
		if (ChildParticleSystems != null) {
			int n = ChildParticleSystems.Length;
			childBaseSizes = new float[n];
			childBaseSpeeds = new float[n];
			childBaseGravities = new float[n];
			// The three child arrays are indexed in step with ChildParticleSystems, so Play can
			// pair each system with its own recorded values.
			for (int i = 0; i < n; i++) {
				childBaseSizes[i] = ChildParticleSystems[i].startSize;
				childBaseSpeeds[i] = ChildParticleSystems[i].startSpeed;
				childBaseGravities[i] = ChildParticleSystems[i].gravityModifier;
			}
		}
	}

	/// <summary>
	/// Values are set from those captured in Awake, so repeated Play calls do not compound the scale.
	/// GetComponentsInChildren includes this object's own system, which the child loop skips.
	/// </summary>
	public void Play() {
		// With no system on this object, nothing is rescaled and nothing plays, not even the
		// children.
		if (ParticleSystem != null) {
			var scale = gameObject.transform.lossyScale;
			// Averages the world scale axes into one factor. For example, lossyScale (2, 1, 3)
			// gives (2 + 1 + 3) / 3 = 2, doubling size, speed and gravity.
			var s = (scale.x + scale.y + scale.z) / 3.0f;
			ParticleSystem.startSize = baseSize * s;
			ParticleSystem.startSpeed = baseSpeed * s;
			ParticleSystem.gravityModifier = baseGravity * s;
			if (ChildParticleSystems != null) {
				for (int i = 0; i < ChildParticleSystems.Length; i++) {
					var system = ChildParticleSystems[i];
					if (system == ParticleSystem) continue;
					system.startSize = childBaseSizes[i] * s;
					system.startSpeed = childBaseSpeeds[i] * s;
					system.gravityModifier = childBaseGravities[i] * s;
				}
			}
			ParticleSystem.Play();
		}
	}

	public void Stop() {
		ParticleSystem.Stop();
	}
}
