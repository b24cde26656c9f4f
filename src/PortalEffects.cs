/*
 * Emits burstParticleCount particles from burstParticles whenever any collider enters this
 * trigger.
 */
using UnityEngine;

public class PortalEffects : MonoBehaviour 
{
	public ParticleSystem burstParticles;
	public int burstParticleCount = 50;
	
	void OnTriggerEnter(Collider collider)
	{
		ParticleBurst();
	}
	
	void ParticleBurst()
	{
		burstParticles.Emit(burstParticleCount);
	}
}
