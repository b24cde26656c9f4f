/*
 * Turns finger drags into torque and scale values. Each touch is tracked by finger id with a start
 * point that jumps to the finger whenever it reverses direction. Every frame, each finger's offset
 * from its start is scaled to -1..1 and dead-zoned, and the results are summed. Update computes
 * the values, and the getters return what Update computed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwipeControls : ControlScheme
{
	public const float swipeAreaInInches = 3f;
	public const float deadZone = 0.2f;

	/// <summary>
	/// Pixel width of the full swipe area, used when the screen DPI reads 0. At 160 DPI OnEnable
	/// makes it 480 px, so a 240 px drag gives full deflection.
	/// </summary>
	private float swipeArea = 256;

    private const float deltaThreshold = 4;

	private float torque;
	private float scale;

	private Dictionary<int, TouchHistory> touches = new Dictionary<int, TouchHistory>();

	private class TouchHistory
	{
		public Vector2 startPosition;
		public Vector2 currentPosition;
		public Vector2 previousDelta;
	}

	private void OnEnable()
	{
		if (Screen.dpi != 0)
			swipeArea = Screen.dpi * swipeAreaInInches;
		touches.Clear();
	}

	public override void Update()
	{
		DoSwipes();
	}

	private void DoSwipes()
	{
		for(int i = 0; i < Input.touchCount; i ++)
		{
			Touch t = Input.touches[i];

			bool hasTouch = touches.ContainsKey(t.fingerId);

			Vector2 position = t.position;
			// Flipped so y grows downward; dragging upward therefore lowers y.
			position.y = Screen.height - position.y;

			if(t.phase == TouchPhase.Began && !hasTouch)
			{
				TouchHistory ts = new TouchHistory();
				ts.startPosition = position;
				ts.currentPosition = position;
				touches.Add(t.fingerId, ts);
			}
			else if(t.phase == TouchPhase.Moved && hasTouch)
			{
                TouchHistory touchHist = touches[t.fingerId];
                Vector2 deltaPos = position - touchHist.startPosition;

                //handle switch of input
                if (Mathf.Abs(t.deltaPosition.y)> deltaThreshold)
                {
                    // deltaPosition is still bottom-origin, so its y is negated to compare it with
                    // the flipped offset. A frame move of more than 4 px against the current
                    // offset moves the start to the finger. For example, with start at y 100 and
                    // the finger at 200, an upward move resets start.y to 200, so the reversal
                    // takes effect at once.
                    if ((deltaPos.y > 0 && -t.deltaPosition.y < 0) || (deltaPos.y < 0 && -t.deltaPosition.y >0))
                    {
                        touchHist.startPosition.y = position.y;
                    }
                }

                if (Mathf.Abs(t.deltaPosition.x) > deltaThreshold)
                {
                    if ((deltaPos.x > 0 && t.deltaPosition.x < 0) || (deltaPos.x < 0 && t.deltaPosition.x > 0))
                    {
                        touchHist.startPosition.x = position.x;
                    }
                }

				touchHist.currentPosition = position;
				touchHist.previousDelta = t.deltaPosition;
			}
			else if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				if(hasTouch)
				{
					touches.Remove(t.fingerId);
				}
			}
		}

		torque = 0;
		scale = 0;
		// Each finger is clamped on its own before summing, so two fingers both at full right give
		// torque 2.
		foreach(TouchHistory t in touches.Values)
		{
			Vector2 d = t.currentPosition - t.startPosition;
			torque += DeadZoneAdjust(Mathf.Clamp(d.x / (swipeArea / 2f), -1f, 1f));
			// Negated so that dragging up gives positive scale.
			scale += DeadZoneAdjust(Mathf.Clamp(-d.y / (swipeArea / 2f), -1f, 1f));
		}
	}

	private float DeadZoneAdjust(float value)
	{
		// Values are zeroed but not rescaled: 0.19 becomes 0, and 0.2 stays 0.2.
		if(Mathf.Abs(value) < deadZone)
		{
			value = 0;
		}

		return value;
	}

	public override float GetTorqueAxis()
	{
		return torque;
	}

	public override float GetScaleAxis()
	{
		return scale;
	}

	private void OnGUI()
	{
		DrawHelpOverlay();
	}
}
