/*
 * Detects one-finger swipes from per-frame touch movement and sends OnSwipeLeft, Right, Up or Down
 * to this GameObject's components, at most once per 0.1 s of realtime.
 */
using UnityEngine;

public class GestureInput : MonoBehaviour {
	
	Vector3 lastMousePos;
	float lastSwipe;

	float threshold = 10;
	float swipeDelay = 0.1f;
	
	void Update ()
	{
		//Touch input
		if(Input.touchCount == 1) {		
			// deltaPosition is the movement since last frame, so the finger must travel over 10
			// pixels in one frame. Example: delta (15, -3) sends only OnSwipeRight.
			if (Input.GetTouch(0).phase == TouchPhase.Moved && Time.realtimeSinceStartup - lastSwipe > swipeDelay) {
				Vector2 delta = Input.GetTouch(0).deltaPosition;
				if(delta.x > threshold) 
				{
					SwipeRight();
				}
				else if(delta.x < -threshold) 
				{
					SwipeLeft();
				}
				
				// Tested apart from x, so a fast diagonal sends two messages in one frame.
				if(delta.y > threshold) 
				{
					SwipeUp();
				}
				else if(delta.y < -threshold) 
				{
					SwipeDown();
				}
			}
		}

	}
	
	void SwipeLeft() {
		lastSwipe = Time.realtimeSinceStartup;
		SendMessage("OnSwipeLeft", SendMessageOptions.DontRequireReceiver);
	}
	
	void SwipeRight() {
		lastSwipe = Time.realtimeSinceStartup;
		SendMessage("OnSwipeRight", SendMessageOptions.DontRequireReceiver);
	}
	
	void SwipeDown() {
		lastSwipe = Time.realtimeSinceStartup;
		SendMessage("OnSwipeDown", SendMessageOptions.DontRequireReceiver);
	}
	
	void SwipeUp() {
		lastSwipe = Time.realtimeSinceStartup;
		SendMessage("OnSwipeUp", SendMessageOptions.DontRequireReceiver);
	}
}
