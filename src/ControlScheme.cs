/*
 * Abstract base for input schemes: subclasses supply torque and scale axes and a per-frame Update,
 * brake defaults to zero, and DrawHelpOverlay, called from OnGUI, draws the help image fitted to
 * the screen.
 */
using UnityEngine;

public abstract class ControlScheme : MonoBehaviour
{
    public bool showHelpOverlay;
    public Texture2D helpOverlay;

    public bool showGUI = true;

    /// <summary>
    /// Static, so there is one flag for every scheme; ControllerInputMapper sets it false.
    /// </summary>
    public static bool lastInputTouch = true;

    public abstract float GetTorqueAxis();

    public abstract float GetScaleAxis();

    public abstract void Update();

    public virtual float GetBrakeAxis() { return 0f; }

    protected void DrawHelpOverlay()
    {
        if (helpOverlay != null && showHelpOverlay)
        {
            Rect area = new Rect( 0f, 0f, Screen.width, Screen.height);
            GUI.DrawTexture(area, helpOverlay, ScaleMode.ScaleToFit);
        }
    }
}
