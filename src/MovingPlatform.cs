/*
 * Moves a rigidbody back and forth between two transforms. Start places the body at destination1
 * and launches Movement. For each leg, Movement waits timeOut, sets the from and to endpoints,
 * resets currentTime, and plays the elevator sound until FixedUpdate has advanced currentTime past
 * travelTime. FixedUpdate moves the body every physics step along a smoothstep curve between the
 * current endpoints, so the coroutine only chooses the leg and its timing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This class represents the moving things in the level.
/// </summary>

public class MovingPlatform : MonoBehaviour {
	
	// Travel between two locations
	public Transform destination1;
	public Transform destination2;
	
	public float travelTime = 1.0f;
	public float timeOut = 1.0f;
	public string elevatorSound = "Elevator";
	
	
	private float currentTime = 0;
	
	private Vector3 fromDestination;
	private Vector3 toDestination;
	
	private Rigidbody rigid;
	
	IEnumerator Start () {
		
		rigid = GetComponent<Rigidbody>();
		
		// Set initial position from component
		if(destination1 != null)
			rigid.position = destination1.position;
		
		// Both endpoints start at the body's position, so FixedUpdate holds it still until the
		// first leg begins, or for good when a destination is missing.
		fromDestination = toDestination = rigid.position;
		
		StartCoroutine(Movement());
		
		yield return null;
	}
	
	IEnumerator Movement()
	{
		if(destination1 == null || destination2 == null)
		{
			Debug.LogWarning("Platform destinations missing", this);
			yield break;
		}
		
		while(this.enabled){
			
			yield return new WaitForSeconds(timeOut);
			SFXManager.Instance.PlaySound(elevatorSound);
			
			fromDestination = destination1.position;
			toDestination = destination2.position;
			
			currentTime = 0;
			
			// Waits on currentTime, which only FixedUpdate advances.
			while(currentTime < travelTime)
			{
				yield return null;
			}
			
			SFXManager.Instance.StopSound(elevatorSound);
			yield return new WaitForSeconds(timeOut);
			SFXManager.Instance.PlaySound(elevatorSound);
			
			fromDestination = destination2.position;
			toDestination = destination1.position;
			
			currentTime = 0;
			while(currentTime < travelTime)
			{
				yield return null;
			}
			SFXManager.Instance.StopSound(elevatorSound);
		}
		
		yield break;
	}
	
	void FixedUpdate()
	{
		currentTime += Time.fixedDeltaTime;

		// Smoothstep movement without interfering with force of physics	
		Vector3 position = Util.SmoothStep(fromDestination, toDestination, currentTime / travelTime);

		rigid.MovePosition( position );
	}
	
	private void OnDisable()
	{
		SFXManager.Instance.StopSound(elevatorSound);
	}
	
	public void Pauze()
	{
		this.enabled = false;
	}
	
	public void UnPauze()
	{
		this.enabled = true;
	}
}
