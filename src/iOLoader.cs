/*
 * Shows a series of splash images while the "main" scene loads in the background. Then it shows a
 * loading screen and activates the scene. Start begins the load with activation held back. Update
 * shows the next texture each time minSplashTime passes, and after the last one switches to the
 * loading object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class iOLoader : MonoBehaviour {

	public GameObject splash;
	public GameObject loading;
	public float minSplashTime;
	public float minLoadingTime;
	
	private AsyncOperation async;
	
	private float timeStamp;
	
	[SerializeField] private List<Texture> splashScreens;
	private int splashIndex;
	
	[SerializeField] private UITexture splashTexture;
	
	void Start ()
	{
		timeStamp = Time.time;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		StartCoroutine(LoadScene());
		
		splashIndex = 0;
		splash.SetActive(true);
		loading.SetActive(false);
		
		// Scale the splash texture relative to a reference screen height of 1200 pixels.
		float screenHeight = Screen.currentResolution.height;
		// Example: on a 600 pixel tall display the splash texture is scaled to half size.
		splashTexture.gameObject.transform.localScale *= screenHeight / 1200;
	}

	void Update ()
	{
		if(Time.time - timeStamp > minSplashTime && splash.activeSelf)
		{
			if(splashIndex == splashScreens.Count)
			{	
				splash.SetActive(false);
				loading.SetActive(true);
			}
			else
			{
				if(splashIndex == 0)
				{
					splash.transform.GetChild(0).GetComponent<Camera>().backgroundColor = Color.black;
					// Happens once, before the first texture, enlarging the splash by a further
					// 1.3 times.
					splashTexture.gameObject.transform.localScale = 1.3f * splashTexture.gameObject.transform.localScale;
				}
				
				splashTexture.mainTexture = splashScreens[splashIndex];
				splashIndex++;
				
				timeStamp = Time.time;
			}
		}
		
		// timeStamp was last set when the final texture appeared. With minSplashTime 2 and
		// minLoadingTime 1, loading shows 2 s later and the scene activates after 3 s, once
		// progress reaches 0.9.
		if(Time.time - timeStamp - minSplashTime > minLoadingTime && loading.activeSelf && async.progress >= 0.9f)
			ActivateScene();
	}
	
	IEnumerator LoadScene()
	{
		async = SceneManager.LoadSceneAsync("main");
		async.allowSceneActivation = false;
		yield return async;
	}
	
	void ActivateScene()
	{
		async.allowSceneActivation = true;
	}
}
