/*
 * Two virtual sticks. A touch that begins on the left half becomes the left stick, and one that
 * begins on the right half becomes the right stick. The left stick's horizontal offset from its
 * start gives torque, and the right stick's vertical offset gives scale, each divided by half the
 * area size and clamped to -1..1. Update computes the raw values, the getters apply the dead zone,
 * and OnGUI draws each active stick.
 */
using UnityEngine;

public class TouchJoyDualControlScheme : ControlScheme
{
    public float deadZone = 0.2f;

    public GUIStyle leftAreaStyle;
    public GUIStyle leftHandleStyle;

    public GUIStyle rightAreaStyle;
    public GUIStyle rightHandleStyle;

    public Vector2 areaSize = new Vector2(250, 250);
    public Vector2 handleSize = new Vector2(64, 64);

    /// <summary>
    /// -1 means no finger owns that stick.
    /// </summary>
    private int leftFinger = -1;
    private int rightFinger = -1;

    private Vector2 leftOrigin;
    private Vector2 rightOrigin;

    private Vector2 leftPos;
    private Vector2 rightPos;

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
        if(Mathf.Abs(value) < deadZone)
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
        if (leftFinger != -1)
        {
            Vector2 d = leftPos - leftOrigin;
            // With areaSize.x 250, dragging 100 px right gives 0.8. A 20 px drag gives 0.16, which
            // the getter zeroes.
            torque = Mathf.Clamp(d.x / (areaSize.x / 2f), -1f, 1f);
        }

        if (rightFinger != -1)
        {
            Vector2 d = rightPos - rightOrigin;
            // Touch y is bottom-origin, so dragging up gives positive scale.
            scale = Mathf.Clamp(d.y / (areaSize.y / 2f), -1f, 1f);
        }
    }

    private void OnEnable()
    {
        leftFinger = -1;
        // Releasing the fingers on enable means no stick carries over from before the scheme was
        // disabled.
        rightFinger = -1;

        torque = 0;
        scale = 0;
    }

    private void OnGUI()
    {
        DrawHelpOverlay();

        if (showGUI)
        {
            if (leftFinger != -1)
            {
                // Origins are stored in touch space, so y is flipped for GUI drawing.
                Vector2 center = new Vector2(leftOrigin.x, Screen.height - leftOrigin.y);
                Vector2 p = center - areaSize / 2f;
                Rect r = new Rect(p.x, p.y, areaSize.x, areaSize.y);
                GUI.Box(r, string.Empty, leftAreaStyle);

                // the stick can move in x only, so snap it to the rect x extents
                center.x = Mathf.Clamp(leftPos.x, r.xMin, r.xMax);
                Rect handleRect = Rect(center, handleSize);
                GUI.Box(handleRect, string.Empty, leftHandleStyle);
            }

            if (rightFinger != -1)
            {
                Vector2 center = new Vector2(rightOrigin.x, Screen.height - rightOrigin.y);
                Vector2 p = center - areaSize / 2f;
                Rect r = new Rect(p.x, p.y, areaSize.x, areaSize.y);
                GUI.Box(r, string.Empty, rightAreaStyle);

                // Flips rightPos to GUI space before confining the handle vertically; x stays at
                // the origin.
                center.y = Mathf.Clamp(Screen.height - rightPos.y, r.yMin, r.yMax);
                Rect handleRect = Rect(center, handleSize);
                GUI.Box(handleRect, string.Empty, rightHandleStyle);
            }
        }
    }

    /// <summary>
    /// Builds a rect centred on the given point rather than at its corner.
    /// </summary>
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
                // The side is fixed by where the touch began. A finger keeps its stick after
                // crossing the middle, and extra fingers on a side that is taken are ignored.
                if (isLeft(t))
                {
                    if (leftFinger == -1)
                    {
                        leftFinger = t.fingerId;
                        leftOrigin = leftPos = t.position;
                    }
                }
                else
                {
                    if (rightFinger == -1)
                    {
                        rightFinger = t.fingerId;
                        rightOrigin = rightPos = t.position;
                    }
                }
            }
            else if (t.phase == TouchPhase.Moved)
            {
                if (t.fingerId == leftFinger)
                {
                    leftPos = t.position;
                }
                else if (t.fingerId == rightFinger)
                {
                    rightPos = t.position;
                }
            }
            else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {
                // Freeing the slot makes Update report 0 for that axis from the next frame.
                if (t.fingerId == leftFinger)
                {
                    leftFinger = -1;
                }
                else if (t.fingerId == rightFinger)
                {
                    rightFinger = -1;
                }
            }
        }
    }

    private static bool isLeft(Touch t)
    {
        // Screen.width / 2 is integer division, so on an odd width the middle pixel column counts
        // as right.
        return t.position.x < Screen.width / 2;
    }
}
