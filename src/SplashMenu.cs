/*
 * Shows a controls splash image chosen for the active input device and runs a supplied action when
 * it closes. Enable stores the action and image, and while active a coroutine watches the
 * InControl device name and swaps the image shortly after it changes. Escape, the device's Action2
 * button or the back button close it through Disable; the back path also reopens the main menu and
 * switches the music. The static isEnabled mirrors whether the splash is showing.
 */
using UnityEngine;
using System.Collections;
using System;

public class SplashMenu : MonoBehaviour {
	
	System.Action confirmAction;
	public Camera backgroundCamera;
	public bool splashEnabled;
	
	[SerializeField]
	MainMenu mainMenu;
	[SerializeField]
	private GameObject backButton;
	[SerializeField]
	private GameObject InputManager;

  public static bool isEnabled = false;
  public AudioClip preferredMusicTrack;

	string lastInputProfile;
	
	void Awake(){
	  UIEventListener.Get (backButton.gameObject).onPress += OnBack;
	  NGUITools.SetActive(backButton, true);
	}
	
  void OnEnable () {
    StartCoroutine(UpdateSplash());
  }
  
  void OnDisable () {
    StopAllCoroutines();
  }
  
  IEnumerator UpdateSplash () {
    while(true) {
      // we do a delay here to make sure input profile has switched before we check it
			if(lastInputProfile != InControl.InputManager.ActiveDevice.Name)
			{
      	// The device name is read again after the wait, so the image matches whichever device is
      	// active by then.
      	yield return new WaitForSeconds(0.2f);
				lastInputProfile = InControl.InputManager.ActiveDevice.Name;
				ToggleTouch();
			}
      yield return null;
    }
  }
  
	void Update(){
          if(Input.GetKey (KeyCode.Escape) || InControl.InputManager.ActiveDevice.Action2)
          {
		Done(null);
          }
	}
	
    public void Enable(Texture message, System.Action confirmAction){
      splashEnabled = true;
      NGUITools.SetActive(gameObject, true);
      this.confirmAction = confirmAction;
      UITexture tex = GetComponentInChildren <UITexture>();
      tex.mainTexture = message;
      if(SFXManager.Instance != null){
        SFXManager.Instance.PlayOneTime("Confirm");
      }
	  isEnabled = true;
      ToggleTouch();
    }
  
  public void Disable(GameObject obj){
    if(!mainMenu.enabled){
	  backgroundCamera.enabled = false;
    }
       
    splashEnabled = false;
		NGUITools.SetActive(gameObject, false);
	// Every close path runs confirmAction, so Enable must have supplied one first.
	confirmAction();
	
	if(SFXManager.Instance != null)
	{
		SFXManager.Instance.PlayOneTime("Confirm");
	}

	isEnabled = false;
       
  }
  
  void OnToggleTouch(GameObject obj){
    ToggleTouch();
  }
  
  private void changeToMainMusic(){
    MusicManager manager = MusicManager.Instance;
    if(manager != null && preferredMusicTrack != null){
      manager.Play(preferredMusicTrack);
    }
  }

  void OnBack(GameObject obj, bool unused){
	Invoke("changeToMainMusic", .01f);
	 
	if(SFXManager.Instance != null){
      SFXManager.Instance.PlayOneTime("Cancel");
   }
	NGUITools.SetActive(mainMenu.gameObject, true);
	// Cancel plays here, and Disable then plays Confirm as well.
	Disable(gameObject);
  }
  
  void Done(GameObject obj){
	Disable(gameObject);
  }
  
  void ToggleTouch(){
	lastInputProfile = InControl.InputManager.ActiveDevice.Name;
    UITexture tex = GetComponentInChildren <UITexture>();
    // Touch and game-keyboard profiles get the touch variant of the localised splash; any other
    // device gets the controller version.
    if (lastInputProfile == TouchProfile.NAME || lastInputProfile == GameKeyboardProfile.NAME) {
      tex.mainTexture = SmartLocalization.LanguageManager.Instance.GetTexture("Localization.ControlsSplashTouch");
    } else {
      tex.mainTexture = SmartLocalization.LanguageManager.Instance.GetTexture("Localization.ControlsSplash");
    }
  }
    
}
