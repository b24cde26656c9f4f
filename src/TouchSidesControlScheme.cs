/*
 * Steers by touch: holding a finger on the left or right half steers that way, and holding both
 * brakes. Dragging a finger up or down from where it first touched sets scale. HandleTouches
 * assigns one finger per half, Update derives torque, scale and brake from those fingers, and
 * OnGUI draws a slider area centered on each touch start.
 */
using UnityEngine;

public class TouchSidesControlScheme : ControlScheme {
	
	public Vector2 areaSize = new Vector2(250, 250);
	public Vector2 handleSize = new Vector2(64, 64);
	public float deadZone = 0.2f;
	
	public GUIStyle leftAreaStyle;
	public GUIStyle leftHandleStyle;
	public GUIStyle rightAreaStyle;
	public GUIStyle rightHandleStyle;
	
	/// <summary>
	/// Id of the finger owning each half, or -1 when free.
	/// </summary>
	int leftFinger = -1;
	int rightFinger = -1;
	
	Vector2 leftOrigin;
	Vector2 rightOrigin;
	Vector2 leftPos;
	Vector2 rightPos;

	float torque;
	float scale;
	float brake;
	
	public override float GetTorqueAxis() {
		return Adjust(torque);
	}
	
	public override float GetScaleAxis() {
		return Adjust(scale);
	}
	
	public override float GetBrakeAxis() {
		return brake;
	}
	
	private float Adjust(float value) {
		if (Mathf.Abs (value) < deadZone) value = 0;
		return value;
	}
	
	public override void Update ()
	{
		HandleTouches();
		
		torque = 0;
		scale = 0;
		brake = 0;

		if (leftFinger != -1) {
			// Torque is -1, 0 or 1 depending on which halves are held, and both halves cancel to
			// 0.
			torque -= 1;
			Vector2 delta = leftPos - leftOrigin;
			// Each finger's vertical drag is scaled by half the area height, then clamped and
			// dead-zoned on its own before summing. Example: with areaSize.y 250, 50 px up gives
			// 0.4 and another finger 30 px up gives 0.24, for a total of 0.64.
			scale += Adjust(Mathf.Clamp(delta.y / (areaSize.y / 2), -1, 1));
		}
		if (rightFinger != -1) {
			torque += 1;
			Vector2 delta = rightPos - rightOrigin;
			scale += Adjust(Mathf.Clamp(delta.y / (areaSize.y / 2), -1, 1));
		}
		
		torque = Mathf.Clamp(torque, -1, 1);
		scale = Mathf.Clamp(scale, -1, 1);

		// Brake is 1 only while both halves are held.
		if (leftFinger != -1 && rightFinger != -1) brake = 1;
	}
	
	void OnEnable()
	{
		leftFinger = -1;
		rightFinger = -1;
		torque = 0;
		scale = 0;
		brake = 0;
	}
	
	void OnGUI() {
		
		DrawHelpOverlay();
		
		if (!showGUI)
			return;
		
		if (leftFinger != -1) {
			Vector2 center = new Vector2(leftOrigin.x, Screen.height - leftOrigin.y);
			Vector2 origin = center - areaSize / 2;
			Rect rect = new Rect(origin.x, origin.y, areaSize.x, areaSize.y);
			
			GUI.Box(rect, string.Empty, leftAreaStyle);
			
			// The handle stays at the origin's x and follows only the finger's y, clamped to the
			// area.
			center.y = Mathf.Clamp(Screen.height - leftPos.y, rect.yMin, rect.yMax);
			rect = Rect(center, handleSize);
			GUI.Box(rect, string.Empty, leftHandleStyle);
		}
		
		if (rightFinger != -1) {
			Vector2 center = new Vector2(rightOrigin.x, Screen.height - rightOrigin.y);
			Vector2 origin = center - areaSize / 2;
			Rect rect = new Rect(origin.x, origin.y, areaSize.x, areaSize.y);
			
			GUI.Box(rect, string.Empty, rightAreaStyle);
			
			center.y = Mathf.Clamp(Screen.height - rightPos.y, rect.yMin, rect.yMax);
			rect = Rect(center, handleSize);
			GUI.Box(rect, string.Empty, rightHandleStyle);
		}
	}
	
	static Rect Rect(Vector2 center, Vector2 size) {
		Vector2 orig = center - size / 2;
		return new Rect(orig.x, orig.y, size.x, size.y);
	}

	void HandleTouches()
	{
		foreach (Touch touch in Input.touches) {
			if(touch.phase == TouchPhase.Began) {
				if(isLeft (touch)) {
					if (leftFinger == -1)  {
						leftFinger = touch.fingerId;
						// Origin and current position start equal, so a new touch begins with zero
						// scale.
						leftOrigin = leftPos = touch.position;
					}
				} else {
					if (rightFinger == -1) {
						rightFinger = touch.fingerId;
						rightOrigin = rightPos = touch.position;
					}
				}
			} else if (touch.phase == TouchPhase.Moved) {
				if(touch.fingerId == leftFinger) {
					// A finger keeps its half even if it crosses the middle.
					leftPos = touch.position;
				} else if(touch.fingerId == rightFinger) {
					rightPos = touch.position;
				}
			} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				if(touch.fingerId == leftFinger) {
					leftFinger = -1;
				} else if(touch.fingerId == rightFinger) {
					rightFinger = -1;
				}
			}
		}
	}
	
	static bool isLeft(Touch t) {
		return t.position.x < Screen.width / 2;
	}
}
