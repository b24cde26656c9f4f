using UnityEngine;

/// <summary>
/// This class is used for rotating the fans in the level
/// </summary>

public class Motor : MonoBehaviour {
	public Vector3 axis = Vector3.right;
	public float speed = 1;
	public Space space = Space.World;
	
	private void Awake()
	{
		// The sound starts in Awake and again in UnPauze, after OnDisable has stopped it.
		if(SFXManager.Instance != null)
			SFXManager.Instance.PlaySound("Rotor");
	}
	
	void Update () {
		// speed is in degrees per second about axis.
		transform.Rotate(axis, speed * Time.deltaTime, space);
	}
	
	private void OnDisable()
	{
		if(SFXManager.Instance != null)
			SFXManager.Instance.StopSound("Rotor");
	}
	
	public void Pauze()
	{
		this.enabled = false;
	}
	
	public void UnPauze()
	{
		this.enabled = true;
		if(SFXManager.Instance != null)
			SFXManager.Instance.PlaySound("Rotor");
	}
}
