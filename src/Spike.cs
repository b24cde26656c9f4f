using UnityEngine;

/// <summary>
/// Tags all children as spikes and adds a SpikeCollider to each of them.
/// </summary>
public class Spike : MonoBehaviour {
	
	// Use this for initialization
	private void Start () {
		for (int i = 0; i < this.transform.childCount; i++)
		{
			this.transform.GetChild(i).tag = "spike";
			// Each child needs a Collider, and the "spike" tag must be defined in the project or
			// the assignment fails.
			this.transform.GetChild(i).GetComponent<Collider>().gameObject.AddComponent<SpikeCollider>();
		}
	}
}
