/*
 * Component holding a description and three inspector flags for a release build.
 */
using UnityEngine;

public class ReleaseProfile : MonoBehaviour
{
    public string description;
    
	public bool unlockAllContent = false;
	
	public bool showAdvertisements = false;

	public bool contentStore = false;
}
