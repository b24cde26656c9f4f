/*
 * Draws four arrow keys in an inverted T at the bottom-right corner and reads them by hit-testing
 * raw touches rather than GUI clicks. Start lays the keys out once from keyStyle's size and
 * margins and works out their screen positions. Update counts touches on each key into torque and
 * scale, and OnGUI draws the keys in the same layout.
 */
using UnityEngine;

public class TouchKeysControlScheme : ControlScheme {
	
	public GUIStyle keyStyle;
	
	public GUIContent left;
	public GUIContent right;
	public GUIContent up;
	public GUIContent down;
	
	//relative rects
	Rect leftRect;
	Rect rightRect;
	Rect upRect;
	Rect downRect;
	
	Rect area;

	//absolute rects
	Rect upRectAbs;
	Rect downRectAbs;
	Rect leftRectAbs;
	Rect rightRectAbs;

	/// <summary>
	/// Net key count per axis; it is not clamped, so two fingers on up give scale 2, and up plus
	/// down give 0.
	/// </summary>
	float torque;
	float scale;
	
	public override float GetTorqueAxis() {
		return torque;
	}
	
	public override float GetScaleAxis() {
		return scale;
	}
	
	public override void Update ()
	{
		torque = 0;
		scale = 0;
		
		foreach (Touch touch in Input.touches) {
			// Flips the touch's y into the top-down coordinates the absolute rects use.
			Vector2 position = new Vector2(touch.position.x, Screen.height - touch.position.y);
			if (upRectAbs.Contains(position)) scale++;
			if (downRectAbs.Contains(position)) scale--;
			if (leftRectAbs.Contains(position)) torque--;
			if (rightRectAbs.Contains(position)) torque++;
		}
	}
	
	void Start()
	{
		// Up sits above down: with fixedWidth 64 and all margins 4, up is at x 72, and down at
		// left.xMax 68 + 4 = 72.
		upRect = new Rect(keyStyle.fixedWidth + keyStyle.margin.left + keyStyle.margin.right, keyStyle.margin.top, keyStyle.fixedWidth, keyStyle.fixedHeight);
		leftRect = new Rect(keyStyle.margin.left, upRect.yMax + keyStyle.margin.top, upRect.width, upRect.height);
		downRect = new Rect(leftRect.xMax + keyStyle.margin.left, leftRect.y, leftRect.width, leftRect.height);
		rightRect = new Rect(downRect.xMax + keyStyle.margin.left, leftRect.y, leftRect.width, leftRect.height);
		
		// The area encloses the keys plus their outer margins and is pinned to the bottom-right
		// using the screen size at Start.
		area = new Rect(0, 0, rightRect.xMax + keyStyle.margin.right, rightRect.yMax + keyStyle.margin.bottom);
		area.x = Screen.width - area.width;
		area.y = Screen.height - area.height;

		upRectAbs = new Rect(area.x + upRect.x, area.y + upRect.y, upRect.width, upRect.height);
		downRectAbs = new Rect(area.x + downRect.x, area.y + downRect.y, downRect.width, downRect.height);
		leftRectAbs = new Rect(area.x + leftRect.x, area.y + leftRect.y, leftRect.width, leftRect.height);
		rightRectAbs = new Rect(area.x + rightRect.x, area.y + rightRect.y, rightRect.width, rightRect.height);

	}
	
	void OnGUI ()
	{
		DrawHelpOverlay();
		
		GUI.BeginGroup(area);
		// GUI.Button results are ignored; the buttons only draw the keys.
		GUI.Button(upRect, up, keyStyle);
		GUI.Button (leftRect, left, keyStyle);
		GUI.Button (downRect, down, keyStyle);
		GUI.Button (rightRect, right, keyStyle);
		GUI.EndGroup();
		
    }
}
