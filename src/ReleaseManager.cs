/*
 * Scene singleton exposing the active release profile; a later Awake logs an error and replaces
 * the instance.
 */
using UnityEngine;

public class ReleaseManager : MonoBehaviour
{
    public ReleaseProfile currentProfile;

	private static ReleaseManager instance;
	
	// Singleton
	public static ReleaseManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	// Assign singleton instance
	void Awake()
	{
		if(instance != null)
		{
			Debug.LogError("Multiple ReleaseManagers present in the scene!", this);
		}
		
		instance = this;
	}
}
