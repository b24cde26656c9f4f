/*
 * Ends the level when the player arrives by trigger or by collision. It freezes the player's body
 * and disables its Player component, shakes the camera, and starts the completion particles and
 * the end sound. It then schedules LevelManager's CompleteLevel one second later, stops the level
 * timer, runs EndEffects and hides the in-game buttons. A cancel press while CompleteLevel is
 * still pending runs it at once.
 */
using UnityEngine;
using iO;

public class End : MonoBehaviour
{
	public ParticleSystem[] completedParticleSystems;
	
	CameraShaker camshaker;
	
	const float delay = 1.0f;
	
	bool didInvokeEnd = false;
	
	const float camShakeRadius = 0.2f;
	
	private EndEffects endEffects;

	private int count = 0;
	
	void Start()
	{
		camshaker = Camera.main.GetComponent<CameraShaker>();
		endEffects = GetComponent<EndEffects >();
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			other.GetComponent<Rigidbody>().isKinematic = true;
			
			Player player = other.GetComponent<Player>();
			
			player.ended = true;

		 	player.enabled = false;
			
			camshaker.Shake(camShakeRadius);
			
			foreach(var particleSystem in completedParticleSystems)
			{
				var emission = particleSystem.emission;
				emission.enabled = true;
				particleSystem.Play(true);
			}
		
			if(SFXManager.Instance != null)
				SFXManager.Instance.PlayOneTime("End");
			
			if(LevelManager.Instance != null)
			{
				didInvokeEnd = true;
				
				// Invoked by name on the LevelManager, so the pending call lives on that object,
				// where Update checks and cancels it.
				LevelManager.Instance.Invoke("CompleteLevel", delay);
			}
			
			if(LevelTimer.Instance != null)
				LevelTimer.Instance.Stop();

			if (endEffects != null) {
				endEffects.Trigger();
			}

			Invoke("DisableInGameButtons", 0.0f);
		}
	}
	
	void Update () {
		if (ControllerInputMapper.GetCancelButton())
		{
			count ++;
			// count is reset after every press, so it equals 1 on every press. A cancel press
			// while CompleteLevel is pending skips the delay.
			if(didInvokeEnd && count == 1 && LevelManager.Instance.IsInvoking("CompleteLevel"))
			{

				// CancelInvoke with no argument drops every pending Invoke on the LevelManager,
				// not only CompleteLevel, before calling it directly.
				LevelManager.Instance.CancelInvoke();
				LevelManager.Instance.CompleteLevel();
				count = 0;
			}
			else{
				count =0 ;
			}
		}
	}
	/// <summary>
	/// Routes solid collisions through the trigger handler, so either kind of end collider behaves
	/// the same.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		OnTriggerEnter(collision.collider);
	}
	
	void DisableInGameButtons()
	{
		InGameButtons inGameButtons = FindObjectOfType(typeof(InGameButtons)) as InGameButtons;
		if (inGameButtons != null)
			NGUITools.SetActive(inGameButtons.gameObject, false);
	}
}
