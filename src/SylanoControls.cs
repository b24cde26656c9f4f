/*
 * Touch scheme with two on-screen buttons for torque and brake, and vertical swipes for scale.
 * Update first rebuilds the button state, then tracks swipes by finger id in touches.
 * GetTorqueAxis, GetScaleAxis and GetBrakeAxis return the values computed there, and OnGUI draws
 * the help overlay and the buttons. Touches that start on a button are never tracked as swipes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Control scheme for zee pad yo.
public class SylanoControls : ControlScheme 
{
    public GUIContent left;
    public GUIContent right;

    public GUIStyle style;

    public float margin;

    public Rect leftButtonRect;
    public Rect rightButtonRect;

    TouchButton leftButton;
    TouchButton rightButton;

    public const float swipeAreaInInches = 3f;
	public const float deadZone = .2f;
	const float deltaThreshold = 4f;

	float torque = 0f;
	float scale = 0f;
	float brake = 0f;

	float swipeArea = 256f;

    Dictionary<int, TouchHistory> touches = new Dictionary<int, TouchHistory>();

    void OnEnable()
    {
        leftButton = new TouchButton( leftButtonRect, left, style );

        rightButton = new TouchButton( rightButtonRect, right, style );

        // Screen.dpi is 0 when unknown, which leaves the 256-pixel default; 160 dpi gives 480
        // pixels.
        if ( Screen.dpi != 0 )
            swipeArea = Screen.dpi * swipeAreaInInches;

        // Clears finger tracking so swipes from before the disable do not carry over.
        touches.Clear();
    }

    public override void Update()
    {
        DoButtons();
        DoSwipes();
    }

    void DoButtons()
    {
        // The buttons sit in a row along the bottom-left, in GUI coordinates with y pointing down:
        // the left one at margin, the right one a margin past it.
        leftButton.Area.x = margin;
        rightButton.Area.x = leftButton.Area.xMax + margin;

        leftButton.Area.y = Screen.height - margin - leftButton.Area.height;
        rightButton.Area.y = Screen.height - margin - rightButton.Area.height;
    
    
        torque = 0f;
        brake = 0f;
    
        leftButton.Update();
        rightButton.Update();
    
        // Both buttons held brakes with zero torque; one alone gives -1 for left or +1 for right.
        if ( leftButton.GetButton() && rightButton.GetButton() )
        {
		    brake = 1f;	
        }
        else
        {
	        if ( leftButton.GetButton() ) 
                torque--;
	        if ( rightButton.GetButton() ) 
                torque++;
        }
    }

    void DoSwipes()
    {
	    for ( int i = 0; i < Input.touchCount; i++ )
        {
		    Touch touch = Input.touches[i];

		    bool containsKey = touches.ContainsKey( touch.fingerId );

		    Vector2 position = touch.position;

		    // Flips y to GUI coordinates (origin top-left) so positions can be compared with the
		    // button Rects.
		    position.y = Screen.height - position.y;

		    if ( touch.phase == TouchPhase.Began && 
		    	!leftButton.Area.Contains( position ) &&
		    	!rightButton.Area.Contains( position ) &&
		    	!containsKey )
		    {
		    	TouchHistory history = new TouchHistory();

		    	history.startPosition = position;
		    	history.currentPosition = position;

		    	touches.Add( touch.fingerId, history );
		    }
		    else if ( touch.phase == TouchPhase.Moved && containsKey )
		    {
		    	// TouchHistory is a class, so changes made through this reference update the
		    	// stored entry.
		    	TouchHistory history = touches[touch.fingerId];

		    	Vector2 delta = position - history.startPosition;

		    	// On moves of over 4 pixels in one frame that go against the swipe's current sign,
		    	// the start resets to here so the swipe restarts from the turn. deltaPosition.y
		    	// counts upward, hence the minus to match the flipped y.
		    	if ( Mathf.Abs( touch.deltaPosition.y ) > deltaThreshold )
		    	{
			    	if ( delta.y > 0f && -touch.deltaPosition.y < 0f || delta.y < 0f && -touch.deltaPosition.y > 0f )
			    	{
				    	history.startPosition = position;
			    	}
		    	}

		    	history.currentPosition = position;
		    	history.previousDelta = touch.deltaPosition;
		    }
		    else if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
		    {
		    	if ( containsKey )
				    touches.Remove( touch.fingerId );
		    }
	    }

        // Each tracked finger adds its clamped, dead-zoned share, so two fingers can total up to
        // 2. Upward swipes are positive: with swipeArea 480, moving up 120 pixels gives 120/240 =
        // 0.5.
        scale = 0f;
        
        foreach( TouchHistory history in touches.Values )
        {
            float swipeDeltaY = history.currentPosition.y - history.startPosition.y;

            scale += DeadZoneAdjust( Mathf.Clamp( -swipeDeltaY / (swipeArea/2), -1f, 1f ) );
        }
    }

    void DoSwipes2()
    {
	    for ( int i = 0; i < Input.touchCount; i++ )
        {
		    Touch touch = Input.touches[i];

		    bool containsKey = touches.ContainsKey( touch.fingerId );

		    Vector2 position = touch.position;

		    position.y = Screen.height - position.y;

		    if ( touch.phase == TouchPhase.Began && 
		    	!leftButton.Area.Contains( position ) &&
		    	!rightButton.Area.Contains( position ) &&
		    	!containsKey )
		    {
		    	TouchHistory history = new TouchHistory();

		    	history.startPosition = position;
		    	history.currentPosition = position;

		    	touches.Add( touch.fingerId, history );
		    }
		    else if ( touch.phase == TouchPhase.Moved && containsKey )
		    {
		    	TouchHistory history = touches[touch.fingerId];

		    	Vector2 delta = position - history.startPosition;

		    	if ( Mathf.Abs( touch.deltaPosition.y ) > deltaThreshold )
		    	{
			    	if ( delta.y > 0f && -touch.deltaPosition.y < 0f || delta.y < 0f && -touch.deltaPosition.y > 0f )
			    	{
				    	history.startPosition = position;
			    	}
		    	}

		    	history.currentPosition = position;
		    	history.previousDelta = touch.deltaPosition;
		    }
		    else if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
		    {
		    	if ( containsKey )
				    touches.Remove( touch.fingerId );
		    }
	    }

        foreach( TouchHistory history in touches.Values )
        {
            float lastScale = scale;

            float swipeDeltaY = history.currentPosition.y - history.startPosition.y;

            float halfSwipeArea = swipeArea/2;

            float swipeScale = -swipeDeltaY/halfSwipeArea;

            scale = DeadZoneAdjust( swipeScale );

            scale = Mathf.Clamp( lastScale + scale / 2f, -1f, 1f );
        }
    }

    /// <summary>
    /// Values under 0.2 in magnitude become 0; for example, 0.15 gives 0 and 0.25 stays.
    /// </summary>
    float DeadZoneAdjust( float value )
    {
        if ( Mathf.Abs( value ) < deadZone )
        {
            value = 0f;
        }

        return value;
    }

    public override float GetTorqueAxis()
	{
		return torque;
	}

    public override float GetScaleAxis()
	{
		return scale;
	}

	public override float GetBrakeAxis()
	{
		return brake;
	}

    void OnGUI()
    {
        DrawHelpOverlay();
        leftButton.OnGUI();
        rightButton.OnGUI();
    }

}

/// <summary>
/// Per-finger swipe state: start is where the swipe began or last reversed, and current is the
/// latest position.
/// </summary>
class TouchHistory
{
	public Vector2 startPosition;
	public Vector2 currentPosition;

	public Vector2 previousDelta;
}
