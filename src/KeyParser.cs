using UnityEngine;
using SmartLocalization;
/**
 * Class that makes it easy to translate the game
 * It makes teh KeyString with the key string needed to get the relevant language
 * based on the current culture.
 * 
 * Only 1 object of KeyParser can exist at a time.
 */
public class KeyParser : MonoBehaviour {
	
	// The instance that the "Static methods" use
	static  KeyParser instance = null;
	//The current LanguageManager
	private SmartLocalization.LanguageManager thisLanguageManager;
	
	// Returns the instance of this object
	public static KeyParser GetInstance() {
		if(instance == null) {
			Debug.Log("Could not get KeyParser instance because it does not exists! Are you sure there is a KeyParser in the scene?");
		}
		return instance;
	}
	
	// Runs when this object gets destroyed (scene change)
	void OnDestroy() {
		if(instance == this) {
			instance = null;
		}
	}
	
	// Awake is called before Start
	void Awake () {	
		//DontDestroyOnLoad sets an object to not be destroyed on scene load
		GameObject.DontDestroyOnLoad(this);
		//If there is currently no instance then this is the instance
		if(instance == null) {
			instance = this;
		}
		//If the instance is not null then there are 2 instances in the scene, this would mean that there is 2 gameobjects with this script
		//2 instances of this script should not be done.
		else if(instance != null) {
			Debug.LogError("It looks like there are two KeyParser in this scene. This should not happen!");
			Debug.Log("Destroying Gameobject. There can only be 1 instance of KeyParser at a time!");
			Destroy(this.gameObject);
			enabled = false;
			return;
		}
		
		thisLanguageManager = LanguageManager.Instance;
	}
	
	// Use this for initialization
	void Start () {		
		LoadLanguage();	
	}

	// Runs everytime the language gets changed
	void OnLanguageChanged(SmartLocalization.LanguageManager thisLanguageManager) {
	}
	
	// subscribe to event that is called when the language gets changed on enable
	void OnEnable() {
		SmartLocalization.LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
	}
	
	// unsubscribe when the object is disabled
	void OnDisable() {
		if(SmartLocalization.LanguageManager.Instance != null) {
			SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
			SaveLanguage();
		}
	}
	
	/**
	 * Creates the key from the key specified in the parameter
	 * E.g: key = Key.Achievement will return "Localization.Achievement" which is one of the keys in the xml language file.
	 * 
	 * @return Returns the composed key
	 */
	public string GetKey(Key key) {	
		
		string theKey = "Localization.";
		theKey += key.ToString();
		return theKey;
	}
	
	/**
	 * Saves the language to player prefs
	 * Also changes the default lanuage to the last loaded culture when the game gets quit
	 * so that when the user starts the game back up and this script is called,
	 * the language is automatically whatever was selected when the game was closed
	 */
	private void SaveLanguage() {
		PlayerPrefs.SetString("Language", thisLanguageManager.CurrentlyLoadedCulture.languageCode);
		SmartLocalization.LanguageManager.Instance.defaultLanguage = thisLanguageManager.CurrentlyLoadedCulture.languageCode;
	}
	
	/**
	 * Loads the language from player prefs
	 * if languageCode in player prefs is null then dont change the current languagecode
	 * 
	 * if the current culture does not have the same value as the currently selected in the options menu,
	 * then change the culutre to the updated one in options.
	 */
	private void LoadLanguage() {
		if(PlayerPrefs.GetString("Language", "en") != null) {
			if(thisLanguageManager.CurrentlyLoadedCulture.languageCode != PlayerPrefs.GetString("Language", "en")) {
				LanguageManager.Instance.ChangeLanguage("en");
				LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetString("Language", "en"));
			}
		}
	}
}
