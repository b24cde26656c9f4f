/*
 * Runs the title screen as a RotatingMenu whose main button opens the main menu. Start plays the
 * menu track, labels and wires the main button, and accepts input only 4 seconds later; confirming
 * then plays a sound, hides the title and enables MainMenu, while back or cancel quits the
 * application. A coroutine keeps the instruction label in step with the active input device, and
 * Awake picks a language once on first run.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;

public class TitleMenu : RotatingMenu {
    public UILabel consoleInstruction;
    
    public MainMenu mainMenu;
    public AudioClip menuTrack;
    
    bool inputEnabled;
    const float inputDelay = 4f;

    const string PlayerPrefSystemLang = "SystemLanguage";

    string lastInputProfile;

    string cc;

    bool askingToQuit;

    void EnableInput() {
        inputEnabled = true;
    }

    protected override void OnEnable() {
        base.OnEnable();
        // Clearing the last profile makes the coroutine treat the current device as new, so the
        // label is refreshed 0.2 s after each enable.
        lastInputProfile = null;
        StartCoroutine(UpdateSplash());
    }

    public void Enable() {
       NGUITools.SetActive(gameObject, true);
       base.OnEnable();
    }





    void Awake() {
        var sys = LanguageManager.Instance.GetDeviceCultureIfSupported();
        // Runs only while the key is absent, so a stored choice is never overwritten; an
        // unsupported device culture stores "en" without changing the current language.
        if (!PlayerPrefs.HasKey(TitleMenu.PlayerPrefSystemLang))
        {
            if (sys != null)
            {
   
                LanguageManager.Instance.ChangeLanguage(sys);
                PlayerPrefs.SetString(TitleMenu.PlayerPrefSystemLang, sys.languageCode);
            }
            else
            {
                PlayerPrefs.SetString(TitleMenu.PlayerPrefSystemLang, "en");
            }
        }
    }

	IEnumerator UpdateSplash() {
		while(true) {
	      // we do a delay here to make sure input profile has switched before we check it
		if(lastInputProfile != InControl.InputManager.ActiveDevice.Name)
		{
	      	yield return new WaitForSeconds(0.2f);
			lastInputProfile = InControl.InputManager.ActiveDevice.Name;
			ToggleKeyboard();
		}
	      yield return null;
		}
	}


    protected override void Start() {
        base.Start();
        MusicManager.Instance.Play(menuTrack);
	
        UIButton button = mainButton.GetComponentInChildren<UIButton>();
        UIEventListener.Get(button.gameObject).onClick += OnMainButtonClick;
        Select();
              
        // Only Start schedules this and nothing clears the flag, so once input unlocks it stays
        // unlocked.
        Invoke ("EnableInput", inputDelay);
    }
    
    protected override void OnDisable () {
        base.OnDisable();
        StopAllCoroutines();
    }
	    
    protected override void Update () {
        base.Update();
    }
    
    void Select () {
        UILabel text = mainButton.GetComponentInChildren<UILabel>();

        text.text = "Start";
		
    }
    
    void OnMainButtonClick(GameObject obj) {
        if (inputEnabled) {
            if(SFXManager.Instance != null){
              SFXManager.Instance.PlayOneTime("Confirm");
            }
            OnPlay(obj);
        }
    }
    
    void OnBack(GameObject obj) {
        if (inputEnabled) {
		  Application.Quit();
        }
    }
    
    void OnPlay(GameObject obj) {
        askingToQuit = false;
        NGUITools.SetActive(gameObject, false);
        mainMenu.Enable();
    }
    
    void OnConfirm () {
        OnMainButtonClick(gameObject);
    }
    
    void OnCancel () {
        OnBack(gameObject);
    }
	
	void ToggleKeyboard(){
    // Touch and game-keyboard players get the "none" text; any other device gets the button
    // instructions.
    if (lastInputProfile == TouchProfile.NAME || lastInputProfile == GameKeyboardProfile.NAME) {
	  consoleInstruction.text = LanguageManager.Instance.GetTextValue ("Localization.none");
    } else {
	  consoleInstruction.text = LanguageManager.Instance.GetTextValue ("Localization.pressAtostartpressBtoquit");
    }
	}
	

}
