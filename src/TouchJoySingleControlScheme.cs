/*
 * A single virtual stick: the first touch to begin anywhere becomes the stick. Its offset from
 * where it began gives both torque (x) and scale (y), each divided by half the area size and
 * clamped to -1..1. Update computes the raw values, the getters apply the dead zone, and OnGUI
 * draws the area and a confined handle.
 */
using UnityEngine;

public class TouchJoySingleControlScheme : ControlScheme
{
    public float deadZone = 0.2f;

    public GUIStyle areaStyle;
    public GUIStyle handleStyle;

    public Vector2 areaSize = new Vector2(250, 250);
    public Vector2 handleSize = new Vector2(64, 64);

    /// <summary>
    /// -1 means no finger owns the stick; it is only claimed again after the owning touch ends or
    /// is cancelled.
    /// </summary>
    private int finger = -1;

    private Vector2 origin;

    private Vector2 pos;

    private float torque;
    private float scale;

    public override float GetTorqueAxis()
    {
        return Adjust(torque);
    }

    public override float GetScaleAxis()
    {
        return Adjust(scale);
    }

    private float Adjust(float value)
    {
        if (Mathf.Abs(value) < deadZone)
        {
            value = 0;
        }

        return value;
    }

    public override void Update()
    {
        HandleTouches();

        torque = 0;
        scale = 0;
        if (finger != -1)
        {
            // With a 250x250 area, moving 60 px right and 200 px down gives torque 0.48 and scale
            // -1.6, which is clamped to -1. Touch y grows upward, so down is negative.
            Vector2 d = pos - origin;
            torque = Mathf.Clamp(d.x / (areaSize.x / 2f), -1f, 1f);
            scale = Mathf.Clamp(d.y / (areaSize.y / 2f), -1f, 1f);
        }
    }

    private void OnEnable()
    {
        // Clearing the finger on enable means no stick carries over from before the scheme was
        // disabled.
        finger = -1;
        torque = 0;
        scale = 0;
    }

    private void OnGUI()
    {
        DrawHelpOverlay();

        if (showGUI)
        {
            if (finger != -1)
            {
                // The origin is in bottom-origin touch space, so y is flipped for GUI drawing.
                Vector2 center = new Vector2(origin.x, Screen.height - origin.y);
                Rect r = Rect(center, areaSize);
                GUI.Box(r, string.Empty, areaStyle);

                // the stick can move anywhere, but confine it to the area
                center.x = Mathf.Clamp(pos.x, r.xMin, r.xMax);
                // pos is flipped the same way before clamping.
                center.y = Mathf.Clamp(Screen.height - pos.y, r.yMin, r.yMax);
                r = Rect(center, handleSize);
                GUI.Box(r, string.Empty, handleStyle);
            }
        }
    }

    private static Rect Rect(Vector2 center, Vector2 size)
    {
        Vector2 p = center - size / 2f;
        return new Rect(p.x, p.y, size.x, size.y);
    }

    private void HandleTouches()
    {
        foreach (Touch t in Input.touches)
        {
            if (t.phase == TouchPhase.Began)
            {
                // Later touches that begin while a finger owns the stick are ignored.
                if (finger == -1)
                {
                    finger = t.fingerId;
                    origin = pos = t.position;
                }
            }
            else if (t.phase == TouchPhase.Moved)
            {
                if (t.fingerId == finger)
                {
                    pos = t.position;
                }
            }
            else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {
                if (t.fingerId == finger)
                {
                    finger = -1;
                }
            }
        }
    }
}
