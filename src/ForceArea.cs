using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script determines the area in which the masks are force blown into a direction.
/// </summary>

public class ForceArea : MonoBehaviour {
	/// <summary>
	/// Used for the visible force wave.
	/// </summary>
	public Transform[] forceParticleSystems;
	/// <summary>
	/// Maps player.Scale to extra particle size. Size = initial * (1 + curve) * scaleFactor, so 0.5
	/// with curve 0.5 and factor 2 gives 1.5.
	/// </summary>
	public AnimationCurve scaleCurve;
	
	public ForceMode forceMode;
	
	// Maximum speed at which a rigidbody can enter this area,
	// taking into account something will already be propelling them in.
	const float maxSpeed = 14;
	
	Player player;
	
	// Arrays used to remember the initial values of the particle systems
	// so they can be scaled with their new parent.
	float[] initialMinSize;
	/// <summary>
	/// Indexed by counter, which counts only systems that have an emitter. Index i is the i-th
	/// usable system, not the i-th array slot.
	/// </summary>
	float[] initialMaxSize;
	
	// Force is used for the magnitude of the particle systems
	// Scalefactor is used to determine how large the force area grows when a character 
	// trigger the fans in the force area.
	// Density is used to prevent the Force Area from displaying too much particles 
	public float force = 15;
	public float density = 0.2f;
	public float scaleFactor = 2.0f;
	
	//emmittorSize is used to prevent a scaling glitch
	// What happens is that the top position of scaled particles is at the emission position of the ParticleSystem. 
	// However, the bottom positions of the scaled particles is scaled around its emission position. 
	// So if you have a default size of 2 and you scale the particle system by a factor of 3,
	// the lower half of the particle emission would be at 1.5-2.5 instead of 2-2.5 which is normal to the default scale of 2. 
	// So all scaled particle systems should be raised 0.5 (or half the emission height) in order that the bottom of the particle system
	// is also at its proper height. 
	public float emittorSize = 0.1f;
	
	List<Rigidbody> targets = new List<Rigidbody>();
	
	/// <summary>
	/// Starts at 1, so particle sizes are only rewritten once player.Scale differs from 1.
	/// </summary>
	float cachedPlayerScale = 1.0f;
	
	void Start()
	{
		if(forceParticleSystems.Length == 0)
		{
			Debug.LogWarning("ForceArea missing reference to particlesystem!", this);
		}
		else
		{
			int counter = 0;
			
			initialMinSize = new float[forceParticleSystems.Length];
			initialMaxSize = new float[forceParticleSystems.Length];
			
			// The particlesystems turned out to still have the same values as the prefab.
			foreach(Transform pst in forceParticleSystems)
			{
				if (pst && pst.GetComponent<ParticleEmitter>() != null)
				{
					// Determine emittance of particle system	
					ParticleEmitter fcParticleSystem = pst.GetComponent<ParticleEmitter>();
					
					// Emittance scales with the area filled with particles
					fcParticleSystem.minEmission = transform.localScale.x * density * pst.GetComponent<ParticleEmitter>().minEmission;
					// Multiplies the current emission. Width 10 * density 0.2 * 50 gives 100.
					fcParticleSystem.maxEmission = transform.localScale.x * density * pst.GetComponent<ParticleEmitter>().maxEmission;
					
					// Keep the initial values to change the properties of the emitter accordingly
					initialMinSize[counter]		 = fcParticleSystem.minSize;
					initialMaxSize[counter]		 = fcParticleSystem.maxSize;
					
					counter++;
					
					// Determine the lifetime of the particles
					InitializeEmittor(pst);
				}
			}
		}
		
		// LateUpdate reads player every frame, so a Player must exist in the scene.
		player = FindObjectOfType(typeof(Player)) as Player;
	}
	
	void InitializeEmittor(Transform particleSystemTransform)
	{
		Vector3 worldScale = transform.lossyScale; 
		Vector3 initialParticleScale = new Vector3(0.1f, 0.1f, 0.1f / worldScale.y); 
		
		initialParticleScale.y *= this.emittorSize;
		
		ParticleEmitter emitterParticle = particleSystemTransform.GetComponent<ParticleEmitter>();
		ParticleAnimator animatorParticle = particleSystemTransform.GetComponent<ParticleAnimator>();
		
		// Lifetime of particle based on velocity and damping
		float lifetime =  transform.localScale.y / ((emitterParticle.localVelocity.z + (emitterParticle.rndVelocity.z * 0.5f)) * animatorParticle.damping) ;
		
		// Min and max energy both get the same lifetime.
		emitterParticle.minEnergy = emitterParticle.maxEnergy = lifetime;
	}
	
	void OnTriggerEnter(Collider other)
	{
		// A body with several colliders inside is listed once per collider. Each exit removes one
		// copy.
		targets.Add(other.attachedRigidbody);
	}
	
	void OnTriggerExit(Collider other)
	{
		targets.Remove(other.attachedRigidbody);
	}
	
	void FixedUpdate()
	{
		foreach(Rigidbody target in targets)
		{
			if(target.tag == "Player" && player.Died)
				continue;
				
			// Force is added only below maxSpeed, so the stream stops pushing fast bodies but does
			// not slow them.
			if(target.velocity.magnitude < maxSpeed)
			{ 
				target.AddForce(transform.up * force,  forceMode);
			}
		}
	}
	
	Vector4 ViewToGraphics(Vector4 vec)
	{
	  // Maps viewport 0..1 to -1..1. For example, 0.75 becomes 0.5.
	  return (vec - Vector4.one * 0.5f) * 2.0f;
	}
	
	void LateUpdate()
	{
		// Update direction and size of particles when a player triggers the force
		// using a pre-defined animation curve.
		if(cachedPlayerScale != player.Scale)
		{
			cachedPlayerScale = player.Scale;
			UpdateParticleSystemScale(player.Scale);
		}
		
		// The particlesystem which is used for the air effect
		// uses a shader material to clamp the rendering within the object
		
		// Determine corner points for the forcearea and convert them
		// from a worldpoint -> viewport point -> shader coordinates
		Vector3 forceAreaTopLeft = transform.position + new Vector3(-(transform.localScale.x * 0.5f),  (transform.localScale.y * 0.5f), 0);
		// Corners come from localScale and position only, ignoring rotation and parent scale.
		Vector3 forceAreaBottomRight = transform.position + new Vector3((transform.localScale.x * 0.5f), -(transform.localScale.y * 0.5f), 0);
		
		Vector4 convTopLeft = ViewToGraphics(Camera.main.WorldToViewportPoint(forceAreaTopLeft));
		Vector4 convBottomRight = ViewToGraphics(Camera.main.WorldToViewportPoint(forceAreaBottomRight));
		
		foreach(Transform pst in forceParticleSystems)
		{
			if(pst == null)
				continue;
				
			ParticleRenderer particleRenderer = pst.GetComponent<ParticleRenderer>();
			
			if(particleRenderer)
			{
				foreach(Material material in particleRenderer.materials)
				{
					// The shader clips particles to these corners.
					material.SetVector("_TopLeft", convTopLeft);
					material.SetVector("_BottomRight", convBottomRight);
				}
			}
		}
	}
	
	void UpdateParticleSystemScale(float scale)
	{
		float evalScale = scaleCurve.Evaluate ( player.Scale );
		
		int counter = 0;
		foreach(Transform pst in forceParticleSystems)
		{
			if (pst && pst.GetComponent<ParticleEmitter>() != null)
			{
				ParticleEmitter fcParticleSystem = pst.GetComponent<ParticleEmitter>();
				
				// Scaling the particles grows with the scalefactor 
				fcParticleSystem.minSize = initialMinSize[counter] * (1 + evalScale) * scaleFactor;
				fcParticleSystem.maxSize = initialMaxSize[counter] * (1 + evalScale) * scaleFactor;
				
				counter++;
			}
		}
	}
}
