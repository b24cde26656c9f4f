/*
 * At startup stops physics contacts between this object's collider and ToIgnore, when one is
 * assigned.
 */
using UnityEngine;


public class IgnoreCollision : MonoBehaviour {

	public Collider ToIgnore;
	
	// Use this for initialization
	void Start () {
		if(ToIgnore == null)
			return;
		
		Physics.IgnoreCollision(this.GetComponent<Collider>(), ToIgnore);
	}
}
