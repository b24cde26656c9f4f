/*
 * Initializes the social layer and requests player authentication once when the object starts.
 */
using UnityEngine;

public class iO_SocialComponent : MonoBehaviour {

    void Start()
    {
        iO.Social.Initialize();
        iO.Social.AuthenticateLocalPlayer();
    }

}
