/*
 * Static helpers that read the active InControl device, plus the Return, Enter and Escape keys,
 * and turn them into axes and button presses. GetConfirmButtonDown and GetCancelButtonDown run the
 * private Update, which compares this frame's held state with last frame's so that a press is
 * reported only on the frame it starts. GetYButton and GetXButton keep their own was-down flags
 * instead, which change on each call.
 */
using UnityEngine;

using InControl;

public class ControllerInputMapper : MonoBehaviour {

    static int lastFrame = 0;
    
    static bool confirmButtonLastFrame;
    static bool cancelButtonLastFrame;

    static bool confirmResult;
    static bool cancelResult;

    static bool buttonYwasDown = false, buttonXwasDown = false;

    static void Update()
    {
        // Calling both Down methods in one frame updates the edge state only once; a second update
        // would see the button as already held and report false.
        if ( lastFrame == Time.frameCount )
            return;

        lastFrame = Time.frameCount;

        bool confirmInputPress = GetConfirmButton();
        confirmResult = confirmInputPress && !confirmButtonLastFrame;

        confirmButtonLastFrame = confirmInputPress;

        bool cancelInputPress = GetCancelButton();
        cancelResult = cancelInputPress && !cancelButtonLastFrame;

        cancelButtonLastFrame = cancelInputPress;
    }

    public static bool GetYButton()
    {
        bool buttonYisDown = false;

        InputDevice device = InputManager.ActiveDevice;

        buttonYisDown = device.Action4 != 0f ? true : false;

        // Held since the last call: report false and leave the flag set, so one press reports true
        // only once, even if called again in the same frame.
        if ( buttonYwasDown && buttonYisDown )
        {
            return false;
        }

        buttonYwasDown = buttonYisDown;

        return buttonYisDown;
    }

    public static bool GetXButton()
    {
        bool buttonXisDown = false;

        InputDevice device = InputManager.ActiveDevice;
    
        buttonXisDown = device.Action3 != 0f ? true : false;

        if ( buttonXwasDown && buttonXisDown )
        {
            return false;
        }

        buttonXwasDown = buttonXisDown;

        return buttonXisDown;
    }

    public static float GetLHorizontal()
    {
        float result = 0f;

        InputDevice device = InputManager.ActiveDevice;

        // Stick X plus right trigger minus left trigger, unclamped: X 0.5, right trigger 1 and
        // left 0 give 1.5. Any nonzero value marks the input as non-touch for ControlScheme.
        result += device.Direction.X;

        result += device.RightTrigger;

        result -= device.LeftTrigger;

        if ( Mathf.Abs( result ) > 0f )
        {
            ControlScheme.lastInputTouch = false;
        }

        return result;
    }

    public static float GetRVertical()
    {
        float result = 0f;

        InputDevice device = InputManager.ActiveDevice;

        result += device.RightStickY.Value;

        result += device.DPadY;

        return result;
    }

    public static float GetLVertical()
    {
        return InputManager.ActiveDevice.LeftStickY.Value;
    }

    public static bool GetRight()
    {
        // Each direction counts as pressed past half deflection.
        return InputManager.ActiveDevice.Direction.Right.Value > 0.5f;
    }

    public static bool GetLeft()
    {
        return InputManager.ActiveDevice.Direction.Left.Value > 0.5f;
    }

    public static bool GetUp()
    {
        return InputManager.ActiveDevice.Direction.Up.Value > 0.5f;
    }

    public static bool GetDown()
    {
        return InputManager.ActiveDevice.Direction.Down.Value > 0.5f;
    }

    public static bool GetConfirmButton()
    {
        bool result = InputManager.ActiveDevice.Action1.IsPressed;

        result |= Input.GetKey( KeyCode.Return );

        result |= Input.GetKey( KeyCode.KeypadEnter );

        return result;
    }

    public static bool GetCancelButton()
    {
        bool result = InputManager.ActiveDevice.Action2.IsPressed;

        result |= Input.GetKey( KeyCode.Escape );

        return result;
    }

    public static bool GetConfirmButtonDown()
    {
        Update();

        return confirmResult;
    }

    public static bool GetCancelButtonDown()
    {
        Update();

        return cancelResult;
    }

}
