using UnityEngine;

/// <summary>
/// Scales particle size, speed and gravity by the object's mean world scale; for example a
/// lossyScale of (2,2,2) doubles each.
/// </summary>
public class ParticleScaling : EngineBehaviour {
    public UnityEngine.ParticleSystem ParticleSystem { get; private set; }
	public UnityEngine.ParticleSystem[] ChildParticleSystems { get; private set; }

	private void Awake() {
		ParticleSystem = GetComponent<UnityEngine.ParticleSystem>();
		ChildParticleSystems = GetComponentsInChildren<UnityEngine.ParticleSystem>();
	}

	/// <summary>
	/// Values are multiplied in place, so every Play call compounds the scale again.
	/// GetComponentsInChildren includes this object's own system, so it is scaled twice.
	/// </summary>
	public void Play() {
		if (ParticleSystem != null) {
			var scale = gameObject.transform.lossyScale;
			var s = (scale.x + scale.y + scale.z) / 3.0f;
			ParticleSystem.startSize *= s;
			ParticleSystem.startSpeed *= s;
			ParticleSystem.gravityModifier *= s;
			if (ChildParticleSystems != null) {
				foreach (var system in ChildParticleSystems) {
					system.startSize *= s;
					system.startSpeed *= s;
					system.gravityModifier *= s;
				}
			}
			ParticleSystem.Play();
		}
	}

	public void Stop() {
		ParticleSystem.Stop();
	}
}
