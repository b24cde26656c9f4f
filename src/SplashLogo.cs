/*
 * Uniformly shrinks the logo when its x scale exceeds the screen width; 2000 on 1000 pixels halves
 * it.
 */
using UnityEngine;

public class SplashLogo : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Vector3 logoScale = transform.localScale;
		if(logoScale.x > Screen.width)
		{
			float scaleValue = Screen.width/logoScale.x;
			transform.localScale = logoScale * scaleValue;
		}
	}

}
