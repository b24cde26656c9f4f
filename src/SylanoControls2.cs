/*
 * Button-only scheme: four on-screen buttons set torque, brake and scale each frame in Update, and
 * OnGUI draws them after the help overlay. Left and right work as in SylanoControls' buttons,
 * while top adds one to scale and bottom subtracts one.
 */
using UnityEngine;

public class SylanoControls2 : ControlScheme 
{
    public GUIContent left, right, top, bottom;

    public GUIStyle style;

    public float margin;

    public Rect leftButtonRect, rightButtonRect, topButtonRect, bottomButtonRect;

    TouchButton leftButton, rightButton, topButton, bottomButton;

	float torque = 0f;
	float scale = 0f;
	float brake = 0f;

    void OnEnable()
    {
        leftButton = new TouchButton( leftButtonRect, left, style );

        rightButton = new TouchButton( rightButtonRect, right, style );

        topButton = new TouchButton( topButtonRect, top, style );

        bottomButton = new TouchButton( bottomButtonRect, bottom, style );
    }

    public override void Update()
    {
        DoButtons();
    }

    void DoButtons()
    {
        // All four buttons form one row along the bottom-left edge, each a margin past the
        // previous one, with y measured from the top.
        leftButton.Area.x = margin;
        rightButton.Area.x = leftButton.Area.xMax + margin;

        leftButton.Area.y = Screen.height - margin - leftButton.Area.height;
        rightButton.Area.y = Screen.height - margin - rightButton.Area.height;
    
        topButton.Area.x = rightButton.Area.xMax + margin;
        bottomButton.Area.x = topButton.Area.xMax + margin;

        topButton.Area.y = Screen.height - margin - topButton.Area.height;
        bottomButton.Area.y = Screen.height - margin - bottomButton.Area.height;
        
        // These are reset each frame, so the axes hold a value only while buttons are held.
        torque = 0f;
        scale = 0f;
        brake = 0f;
    
        leftButton.Update();
        rightButton.Update();
        topButton.Update();
        bottomButton.Update();
    
        // Holding both left and right brakes, with zero torque.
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

        // Top and bottom together cancel to 0; either one alone gives +1 or -1.
        if ( topButton.GetButton() )
            scale++;

        if ( bottomButton.GetButton() )
            scale--;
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
        topButton.OnGUI();
        bottomButton.OnGUI();
    }
}
