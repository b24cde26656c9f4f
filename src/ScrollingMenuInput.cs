/*
 * Turns controller stick, arrow and button input into menu messages sent with SendMessage to
 * components on the same GameObject. Update reads every input each frame. Once more than
 * repeatDelay seconds of real time have passed since the last accepted move, it invokes the
 * direction, Confirm and Cancel methods by name. The direction methods restamp lastInput, which
 * starts the wait again. Any nonzero input clears the shared ControlScheme.lastInputTouch flag,
 * and that flag decides how Up and Down are reported.
 */
using UnityEngine;

public class ScrollingMenuInput : MonoBehaviour
{
    public const string horizontalAxis = "Horizontal";
    public const string verticalAxis = "Vertical";
    /// <summary>
    /// Confirm, Cancel and Restart are also passed to Invoke as method names, so each one must
    /// match the method of that name below.
    /// </summary>
    public const string confirmButton = "Confirm";
    public const string cancelButton = "Cancel";
    public const string startButton = "Start";
    public const string restartButton = "Restart";

    public const float axisThreshold = 0.5f;

    private float lastInput = 0f;
    /// <summary>
    /// Seconds of Time.realtimeSinceStartup, which Time.timeScale does not affect. For example,
    /// with lastInput at 10.0 a press at 10.15 is ignored and one at 10.25 is accepted.
    /// </summary>
    private float repeatDelay = 0.2f;

    private float prev_h;
    private float prev_v;

    void Start()
    {
        OnEnable();
    }

    void Update()
    {
        float h = ControllerInputMapper.GetLHorizontal();
        float v = ControllerInputMapper.GetLVertical();

        float v2 = ControllerInputMapper.GetLVertical();

        bool rightArrow = ControllerInputMapper.GetRight();
        bool leftArrow = ControllerInputMapper.GetLeft();
        bool upArrow = ControllerInputMapper.GetUp();
        bool downArrow = ControllerInputMapper.GetDown();

        bool confirmButtonOn = ControllerInputMapper.GetConfirmButtonDown();
        bool cancelButtonOn = ControllerInputMapper.GetCancelButtonDown();
        bool yButtonOn = ControllerInputMapper.GetYButton();

        if (Time.realtimeSinceStartup - lastInput > repeatDelay)
        {
            // A stick move fires only while it is past 0.5 and still growing. h going from 0.3 to
            // 0.6 fires Right, but a stick held at 0.6 does not fire again because h is no longer
            // greater than prev_h.
            if ((h > ScrollingMenuInput.axisThreshold && h > prev_h) || rightArrow)
                Invoke("Right", 0f);
            else if ((h < -ScrollingMenuInput.axisThreshold && h < prev_h) || leftArrow)
                Invoke("Left", 0f);

            if ((v > ScrollingMenuInput.axisThreshold && v > prev_v) || upArrow)
                Invoke("Up", 0f);
            else if ((v < -ScrollingMenuInput.axisThreshold && v < prev_v) || downArrow)
                Invoke("Down", 0f);


            if (confirmButtonOn)
                Invoke(confirmButton, 0f);
            if (cancelButtonOn)
                Invoke(cancelButton, 0f);
        }
        // These update every frame, even during the wait, so a stick that levelled off during the
        // wait does not fire when the wait ends.
        prev_h = h;
        prev_v = v;

        // Restart is outside the repeat gate, so it is invoked on every frame the Y button reads
        // true.
        if (yButtonOn)
            Invoke(restartButton, 0f);

        if (h != 0 || v != 0 || v2 != 0
            || rightArrow || leftArrow || upArrow || downArrow || confirmButtonOn || cancelButtonOn || yButtonOn
            )
        {
            ControlScheme.lastInputTouch = false;
        }
    }

    void Restart()
    {
        SendMessage("OnRestart", SendMessageOptions.DontRequireReceiver);
    }

    void OnEnable()
    {
        // Stamping the time on enable makes input wait repeatDelay after the component is enabled.
        lastInput = Time.realtimeSinceStartup;
    }

    void Left()
    {
        // Restamping here starts the repeat wait again; Confirm and Cancel do not restamp.
        lastInput = Time.realtimeSinceStartup;

        SendMessage("OnLeft", SendMessageOptions.DontRequireReceiver);
        SendMessage("OnPrevious", SendMessageOptions.DontRequireReceiver);
    }

    void Right()
    {
        lastInput = Time.realtimeSinceStartup;

        SendMessage("OnRight", SendMessageOptions.DontRequireReceiver);
        SendMessage("OnNext", SendMessageOptions.DontRequireReceiver);
    }

    void Down()
    {
        lastInput = Time.realtimeSinceStartup;

        // With lastInputTouch false the vertical sense is swapped: Down sends OnUp and OnNext, and
        // Up sends OnDown and OnPrevious.
        if(ControlScheme.lastInputTouch)
        {
            SendMessage("OnDown", SendMessageOptions.DontRequireReceiver);
            SendMessage("OnPrevious", SendMessageOptions.DontRequireReceiver);
        }else
        {
            SendMessage("OnUp", SendMessageOptions.DontRequireReceiver);
            SendMessage("OnNext", SendMessageOptions.DontRequireReceiver);
        }

    }

    void Up()
    {
        lastInput = Time.realtimeSinceStartup;

        if (ControlScheme.lastInputTouch)
        {
            SendMessage("OnUp", SendMessageOptions.DontRequireReceiver);
            SendMessage("OnNext", SendMessageOptions.DontRequireReceiver);
        }else
        {
            SendMessage("OnDown", SendMessageOptions.DontRequireReceiver);
            SendMessage("OnPrevious", SendMessageOptions.DontRequireReceiver);
        }
    }

    void Confirm()
    {
        SendMessage("OnConfirm", SendMessageOptions.DontRequireReceiver);
    }

    void Cancel()
    {
        SendMessage("OnCancel", SendMessageOptions.DontRequireReceiver);
    }

}
