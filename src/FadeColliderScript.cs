/*
 * Trigger volume under a FadeScript parent that starts that parent's text fade when a collider
 * enters it. The object's name picks the direction: TriggerFadeIn fades in, and any other name
 * fades out, because fadeInOnCollision stays false.
 */
using UnityEngine;

public class FadeColliderScript : MonoBehaviour {

	[HideInInspector]
	public FadeScript fader;

	private bool fadeInOnCollision;

	// Use this for initialization
	void Awake ()
    {
		fader = transform.parent.GetComponent<FadeScript> ();
       
        if (gameObject.name == "TriggerFadeIn")
        {
            fadeInOnCollision = true;
        }
        else if(gameObject.name == "TriggerFadeOut")
        {
            fadeInOnCollision = false;
        }
	}
    private void OnTriggerEnter(Collider Col)
    {
        if(fadeInOnCollision)
        {            
            fader.fade = true;
            fader.fadeOutText = false;
        }
        else
        {
            fader.fade = true;
            fader.fadeOutText = true;
        }
    }
}
