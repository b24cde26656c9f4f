/*
 * Turns gamepad sticks, d-pad and buttons into named messages sent with SendMessage to the
 * components on this GameObject. Each frame Update polls ControllerInputMapper and clears
 * ControlScheme.lastInputTouch whenever anything is active. Directions, confirm and cancel wait
 * behind a shared repeat timer, and only the direction handlers restart it. Left and Down both
 * send OnPrevious, while Right and Up both send OnNext; Restart and ToggleTouch skip the timer.
 */
using UnityEngine;

public class GamepadInput : MonoBehaviour {
	
	public const string horizontalAxis = "Horizontal";
	public const string verticalAxis = "Vertical";
	public const string confirmButton = "Confirm";
	public const string cancelButton = "Cancel";
	public const string startButton = "Start";
	public const string restartButton = "Restart";
	
	public const float axisThreshold = 0.5f;
	
	/// <summary>
	/// Realtime of the last accepted direction or of enabling; Update ignores directions, confirm
	/// and cancel until repeatDelay seconds have passed since it.
	/// </summary>
	float lastInput = 0;

	/// <summary>
	/// Axis values from the previous frame, so a held stick fires only while it is still moving
	/// further out.
	/// </summary>
	float prev_h;
	float prev_v;
	float prev_lv;

	float repeatDelay = 0.2f;
	
	void Start ()
	{
		OnEnable();
	}
	
	void Update ()
	{
		float h = ControllerInputMapper.GetLHorizontal();
		float rawv = ControllerInputMapper.GetRVertical();
		float lv = ControllerInputMapper.GetLVertical();
		bool r = ControllerInputMapper.GetRight();
		bool l = ControllerInputMapper.GetLeft();
		bool u = ControllerInputMapper.GetUp(); 
		bool d = ControllerInputMapper.GetDown();
		bool enter = ControllerInputMapper.GetConfirmButtonDown();
		bool esc = ControllerInputMapper.GetCancelButtonDown();
		bool yButton = ControllerInputMapper.GetYButton();
		bool xButton = ControllerInputMapper.GetXButton();
		bool startButton = ControllerInputMapper.GetXButton();

		// Any nonzero axis or pressed button marks the most recent input as not coming from touch.
		if(h != 0 || rawv != 0 || lv != 0 || r || l || u || d || enter || esc || yButton || xButton || startButton)
			ControlScheme.lastInputTouch = false;

		if (Time.realtimeSinceStartup - lastInput > repeatDelay) {
			// && binds before ||, so either the d-pad flag alone fires, or a stick past 0.5 that
			// grew since last frame does. Example: prev_h 0.4 and h 0.7 fires Right, but h staying
			// at 0.7 next frame does not.
			if (h > axisThreshold && h > prev_h || r) {
				Invoke ("Right", 0);
			} else if (h < -axisThreshold && h < prev_h || l) {
				Invoke ("Left", 0);
			}
			
			// The right-stick and left-stick vertical axes are tested alike, and either one or the
			// d-pad can trigger.
			if (rawv > axisThreshold && rawv > prev_v || lv > axisThreshold && lv > prev_lv || u) {
				Invoke ("Up", 0);
			} else if (rawv < -axisThreshold && rawv < prev_v || lv < -axisThreshold && lv < prev_lv || d) {
				Invoke ("Down", 0);
			}
			
			if (enter) {
				// The constant's value matches the method name, so Invoke runs Confirm below;
				// cancelButton does the same for Cancel.
				Invoke (confirmButton, 0);
			}
			
			if (esc) {
				Invoke (cancelButton, 0);
			}
		}

		// Stored every frame, even while the timer blocks input, so a stick held still once the
		// delay ends does not fire again.
		prev_h = h;
		prev_v = rawv;
		prev_lv = lv;

		// Sent on each frame the button reports true, with no repeat delay.
		if(yButton) {
			Invoke (restartButton, 0);
		}

		if(xButton) {
			Debug.Log("Going to invoke");
			Invoke("ToggleTouch", 0f);
		}

	}
	
	void LogOut() {
		SendMessage("OnLogOut", SendMessageOptions.DontRequireReceiver);
	}
	
	void Restart() {
		SendMessage("OnRestart", SendMessageOptions.DontRequireReceiver);
	}
	
	void ToggleTouch() {
		// Passes this GameObject as the message argument.
		SendMessage("OnToggleTouch", gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnEnable()
	{
		lastInput = Time.realtimeSinceStartup;
	}
	
	void Left() {
		// Restarting the timer here is what spaces out repeated directions; Confirm and Cancel
		// leave it alone.
		lastInput = Time.realtimeSinceStartup;
		SendMessage("OnLeft", SendMessageOptions.DontRequireReceiver);
		SendMessage("OnPrevious", SendMessageOptions.DontRequireReceiver);
	}
	
	void Right() {
		lastInput = Time.realtimeSinceStartup;
		SendMessage("OnRight", SendMessageOptions.DontRequireReceiver);
		SendMessage("OnNext", SendMessageOptions.DontRequireReceiver);
	}
	
	void Down() {
		lastInput = Time.realtimeSinceStartup;
		SendMessage("OnDown", SendMessageOptions.DontRequireReceiver);
		SendMessage("OnPrevious", SendMessageOptions.DontRequireReceiver);
	}
	
	void Up() {
		lastInput = Time.realtimeSinceStartup;
		SendMessage("OnUp", SendMessageOptions.DontRequireReceiver);
		SendMessage("OnNext", SendMessageOptions.DontRequireReceiver);
	}
	
	void Confirm() {
		SendMessage("OnConfirm", SendMessageOptions.DontRequireReceiver);
	}
	
	void Cancel() 
	{
		SendMessage("OnCancel", SendMessageOptions.DontRequireReceiver);
	}
}
