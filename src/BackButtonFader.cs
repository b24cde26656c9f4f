/*
 * Fades every sprite in backbuttons between transparent and a fixed maximum alpha, depending on
 * whether the last input came from touch, as read from ControlScheme.lastInputTouch. Update spots
 * a change of that flag and starts a fade, then calls FadeIn or FadeOut each frame until the alpha
 * reaches its end value.
 */
using UnityEngine;

public class BackButtonFader : MonoBehaviour
{
    public UISlicedSprite[] backbuttons;

    static float alphaChannel = 0.74f;
    static float alphaMax = alphaChannel;

    Color rgba;

    bool lastKnownInputTouch = true;
    bool isUpdatingSprites = false;

    static bool enableComponent = true;

	// Use this for initialization
	void Start ()
    {
        // Starts at full alpha, and the one FadeIn call applies it, because the clamp holds it at
        // the maximum.
        rgba = new Color( 1f, 1f, 1f, alphaMax );

        FadeIn();

	}

    void FadeIn()
    {
        if ( !enableComponent )
            return;

        // Alpha moves one unit per second, so going from 0 to 0.74 takes about 0.74 seconds.
        rgba.a = Mathf.Clamp( rgba.a + Time.deltaTime, 0f, alphaMax );

        foreach ( var backButton in backbuttons )
        {
            backButton.color = rgba;
        }

        if ( rgba.a == alphaMax )
        {
            isUpdatingSprites = false;
        }
    }

    void FadeOut()
    {
        rgba.a = Mathf.Clamp( rgba.a - Time.deltaTime, 0f, alphaMax );

        foreach ( var backButton in backbuttons )
        {
            if ( backButton != null )
                backButton.color = rgba;
        }
 
        if ( rgba.a == 0f )
        {
            isUpdatingSprites = false;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if ( lastKnownInputTouch != ControlScheme.lastInputTouch )
        {
            lastKnownInputTouch = !lastKnownInputTouch;

            isUpdatingSprites = true;
        }

        if ( isUpdatingSprites )
        {

            if ( lastKnownInputTouch )
            {
                FadeIn();
            }
            else
            {
                FadeOut();
            }
        }
    }
}
