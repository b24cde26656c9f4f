/*
 * Touch scheme where the screen halves steer and a finger on the other side sets scale by dragging
 * vertically. GetXAxisTouch1 latches a direction (-1, 0 or 1) from the first side touched beyond
 * the dead zone and holds it until every finger lifts. GetYAxisTouch1 reads that latched
 * direction, so it sees the value from the latest GetXAxisTouch1 call. Positions are first mapped
 * by GetRelativeScreenPosition.
 */
using UnityEngine;

public class LannorenControlScheme : ControlScheme
{
    public enum ControlMode
    {
        Keyboard,
        TouchMode,
    }

	public enum Direction
	{
		None,
		Left,
		Right
	}

	private bool movingLeft = false;
	private bool movingRight = false;

	private bool canMoveLeft = false;
	private bool canMoveRight = false;

	// Used for 2 finger touch input control
	private Direction currentDirection = Direction.None;
	private int anchorId = -1337;
	private float anchorPosition = 0;
	
	public float minHeightTouchInput = -.8f;
	public float maxHeightTouchInput = .8f;
	public float centerDeadZone = 0.3f;
    
    public override float GetTorqueAxis()
    {
        return GetXAxisTouch1();
    }

    public override float GetScaleAxis()
    {
        return GetYAxisTouch1();
    }

    public override void Update()
    {

    }
    
    protected virtual float GetXAxisTouch1()
	{
        float result = 0f;

        // common frame stuff
        Vector2 center = Vector2.zero;

        if (Input.touchCount >= 1) {
			movingLeft = false;
			movingRight = false;
			
			foreach (Touch finger in Input.touches) {
				Vector2 relativeFingerPosition = GetRelativeScreenPosition (finger.position);

				center += relativeFingerPosition;
				
				if (relativeFingerPosition.x > centerDeadZone) {
					movingRight = true;
				}
				
				if (relativeFingerPosition.x < -centerDeadZone) {
					movingLeft = true;
				}
			}
			
			// A side can latch again only after a frame with no finger on it.
			if (!movingLeft) {
				canMoveLeft = true;
			}
			
			if (!movingRight) {
				canMoveRight = true;
			}
			
			// Left is checked first, so if both sides are touched while nothing is latched, Left
			// wins and the Right check then fails.
			if (movingLeft && currentDirection == Direction.None && canMoveLeft) {
				canMoveLeft = false;
				
				currentDirection = Direction.Left;
			}
			
			if (movingRight && currentDirection == Direction.None && canMoveRight) {
				canMoveRight = false;
				
				currentDirection = Direction.Right;
			}
		} else {
			canMoveLeft = true;
			canMoveRight = true;

			currentDirection = Direction.None;
		}
		
		if (currentDirection == Direction.None) {
            result = 0;
		} else if (currentDirection == Direction.Left) {
            result =  -1;
		} else if (currentDirection == Direction.Right) {
            result =  1;
		}
		
        return result;

	}

    protected virtual float GetYAxisTouch1()
    {
        if (Input.touchCount >= 1) {

			foreach (Touch finger in Input.touches) {
				Vector2 relativeFingerPosition = GetRelativeScreenPosition (finger.position);

				// A finger that begins on the side opposite the latched direction becomes the
				// anchor, and its starting height is stored.
				if (currentDirection == Direction.Left && relativeFingerPosition.x > centerDeadZone && finger.phase == TouchPhase.Began) {
					anchorId = finger.fingerId;
					anchorPosition = relativeFingerPosition.y;

					print ("Setting anchor position: " + anchorPosition);
				}
				
				if (currentDirection == Direction.Right && relativeFingerPosition.x < -centerDeadZone && finger.phase == TouchPhase.Began) {
					anchorId = finger.fingerId;
					anchorPosition = relativeFingerPosition.y;

					print ("Setting anchor position: " + anchorPosition);
				}
				
				// Returns for the first anchor finger found; for example, an anchor at 0.2 that is
				// now at 0.7 gives 0.5, clamped to [-1, 1].
				if (finger.fingerId == anchorId) {
                    float delta = relativeFingerPosition.y - anchorPosition;
					print (finger.fingerId + " || " + delta);

                    return Mathf.Clamp( delta, -1f, 1f );
				}
            }
        } else {
            anchorId = -1337;
        }
        
        return 0;
    }

    /// <summary>
    /// Maps pixels to -1..1 around the screen center: on a 1000x500 screen, (750, 125) becomes
    /// (250, -125) and then (0.5, -0.5).
    /// </summary>
    public static Vector2 GetRelativeScreenPosition(Vector2 absolutePosition) {
		Vector2 result = absolutePosition;

		result -= new Vector2(Screen.width, Screen.height) * 0.5f;

		result.x /= Screen.width * 0.5f;
		result.y /= Screen.height * 0.5f;

		return result;
	}
}
