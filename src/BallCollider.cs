using UnityEngine;

/// <summary>
/// This is used to add a bounce sound from the ball to the floor, nothing more or less.
/// </summary>

public class BallCollider : MonoBehaviour {
	
	private string BallName;
	
	void Awake()
	{ 
		// The name is cached. A colliding object with the same name counts as another copy of this
		// ball.
		BallName = transform.name; 
	}
	
	/// <summary>
	/// Both balls receive this callback. The instance ID comparison lets only one of them play the
	/// sound per contact.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		//this only happens for the instance of the ball that hasn't bounced yet. (instanceID is bigger for the recently spawned ball that has bounced off)
		if( collision.transform.name == BallName && collision.gameObject.GetInstanceID() > gameObject.GetInstanceID())
		{
			if(SFXManager.Instance != null)
				SFXManager.Instance.PlayOneTime("Bounce"); //play bounce sound instance on the floor
		}
	}
}
