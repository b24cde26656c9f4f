/*
 * Gives torque from the controller's left stick horizontal and scale from its right stick
 * vertical, with no per-frame work.
 */
using UnityEngine;

public class StandardControlScheme : ControlScheme
{
    public const string torqueAxis = "Horizontal";
    public const string scaleAxis = "Vertical";

    public override float GetTorqueAxis()
    {
        return ControllerInputMapper.GetLHorizontal();
    }

    public override float GetScaleAxis()
    {
        return ControllerInputMapper.GetRVertical();
    }

    public override void Update()
    {

    }
}
