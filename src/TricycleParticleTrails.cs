using UnityEngine;

/// <summary>
/// Enable/disable particleSystems when Tricycle's moving.
/// </summary>
public class TricycleParticleTrails : MonoBehaviour {

	/// <summary>
	/// References to the tire marks.
	/// </summary>
	public ParticleSystem[] particleSystems;
	
	/// <summary>
	/// Cache the Rigidbody component.
	/// </summary>
	private Rigidbody _rigidbody;
	/// <summary>
	/// Treshold of when the Tricycle is considered slow.
	/// </summary>
	private const float velocityThreshold = 1f;
	
	void Awake() {
		_rigidbody = this.GetComponent<Rigidbody>();
	}
	
	void Update() {
		// get velocity
		float velocity = _rigidbody.velocity.magnitude;
		// check velocity enough for particles
		bool turnOn = velocity > velocityThreshold;
		// iterate and activate the particle emission modules
		for (int i = 0; i < particleSystems.Length; i++) {
			// EmissionModule is a handle, so setting enabled on this copy changes the particle
			// system itself.
			var emission = particleSystems[i].emission;
            emission.enabled = turnOn;
		}
	}
	
}
