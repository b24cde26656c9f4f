/*
 * A rectangular touch button that is polled rather than event driven. Calling Update once per
 * frame copies the previous held state and checks whether any active touch lies inside Area. It
 * then derives one-frame down and up edges from the two states. OnGUI only draws the box, and
 * Reset clears all state.
 */
using UnityEngine;

public class TouchButton
{
    public Rect Area;
    public GUIContent Content;
    public GUIStyle Style;

    private bool lastFrame = false;
    private bool currentFrame = false;
    private bool down = false;
    private bool up = false;

    public TouchButton(Rect area, GUIContent content, GUIStyle style)
    {
        Area = area;
        Content = content;
        Style = style;

        Reset();
    }

    public bool GetButtonDown()
    {
        return down;
    }

    public bool GetButtonUp()
    {
        return up;
    }

    public bool GetButton()
    {
        return currentFrame;
    }

    public void Update()
    {
        lastFrame = currentFrame;
        currentFrame = false;
       
        for(int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.touches[i];

            if(t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Began)
            {
                Vector2 pos = t.position;
                // Touch positions are bottom-origin, and Area is in top-origin GUI space, so y is
                // flipped before the test.
                pos.y = Screen.height - pos.y;

                if (Area.Contains(pos))
                {
                    currentFrame = true;
                    break;
                }
            }
        }

        // Edges last one Update: going from false to true sets down for that frame only. Ended
        // touches do not count as held, so release is seen in the frame the finger lifts.
        down = lastFrame == false && currentFrame == true;
        up = lastFrame == true && currentFrame == false;
    }

    public void Reset()
    {
        lastFrame = false;
        currentFrame = false;

        down = false;
        up = false;
    }

    public void OnGUI()
    {
        GUI.Box(Area, Content, Style);
    }
}
