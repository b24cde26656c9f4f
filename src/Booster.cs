/*
 * Pushes the last rigidbody that touched it along this object's right axis every physics step,
 * until any contact ends.
 */
using UnityEngine;

public class Booster : MonoBehaviour {
	private Rigidbody target;
	public float force = 1.0f;
	public ForceMode forceMode;
	
	void OnCollisionEnter(Collision collision){
		if(collision.rigidbody){
			target = collision.rigidbody;
		}
	}
	
	void OnCollisionExit(Collision collision){
		target = null;
	}
	
	void FixedUpdate(){
		if(target){
			target.AddForce(transform.right * force, forceMode);
		}
	}
}
