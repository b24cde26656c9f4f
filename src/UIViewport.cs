using UnityEngine;

/// <summary>
/// This script can be used for drawing something on top of everything else. For example HUD elements. It works by having a secondary camera follow the main one.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;
	
	void Start () { mCam = GetComponent<Camera>(); if (sourceCamera == null) sourceCamera = Camera.main; }

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport rects run 0..1 from the bottom-left, so y comes from the lower marker. E.g.
			// tl (100,500) and br (300,200) on 800x600 give x 0.125, y 0.33, w 0.25, h 0.5.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, 
				(tl.y - br.y) / Screen.height);
			
			// fullSize is the orthographic size at full screen height; half the height gives half
			// the size.
			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
