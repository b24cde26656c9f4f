using System;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Collections.Generic;

using SmartLocalization;
/**
 * This class is used to get the correct string when given the text in a string.
 * the text string is formatted and then compared to all the strings in the Key enum to find a match
 * it checks the keyParser and see if a translation exists on the current culture for the String
 */
public class StringLocalizer : MonoBehaviour {
	public Key stringKey;
	private	string text;
	
	private SmartLocalization.LanguageManager thisLanguageManager;
	
	private List<SmartCultureInfo> availableLanguages;
	
	public string originalText;
	public bool didTranslate;
	
	// Use this for initialization
	void Start () {
		thisLanguageManager = LanguageManager.Instance;
		SmartLocalization.LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;		
	}
	
	// Updates every frame and checks if an instance of LanguageManager exists else it wont't be able to translate the strings
	void Update() {
		if(thisLanguageManager == null) {
			if(SmartLocalization.LanguageManager.HasInstance) {
				thisLanguageManager = SmartLocalization.LanguageManager.Instance;
			} else {
				Debug.LogError("LanguageManager does not have an instance");
			}
		}
	}
	
	/**
	 * Translates a string based on the string found.
	 * If the translation on the key for the current culture doesn't exist, return the original text that was found
	 * @return returns the translated key or the original text found in originalText
	 */
	public string TranslateString(string originalString) {
		didTranslate = false;
		text = originalString;
		originalText = originalString;
		string translatedText = GetTranslatedText();
		
		if(didTranslate) {
			return translatedText;
		}
		
		return originalText;
	}
	
	/**
	 * Sets the stringkey and gets the translated text from the generated key
	 * @return the translated text from the key. Null if the translation is not found on the key
	 */
	private string GetTranslatedText() {
		SetStringKey();
		
		if(stringKey.Equals(null)) {
			Debug.Log("Stringkey == null");
		}
		
		if(thisLanguageManager == null) {
			thisLanguageManager = LanguageManager.Instance;
			
			if(thisLanguageManager == null) {
				Debug.Log(LanguageManager.HasInstance);
			}
		}
		
		return thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(stringKey));
	}
	
	private void OnDestroy()
	{
		if(SmartLocalization.LanguageManager.HasInstance) {
			SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
		}
	}
	
	/**
	 * Callback function when OnchangeLanguage is invoked
	 * @param thisLanguageManager is the instance of the languagemanager that is currently being used in the scene
	 */
	private void OnLanguageChanged(SmartLocalization.LanguageManager thisLanguageManager) {
		//Update the text when the language gets changed
		if(text != null) {
			SetStringKey();
			text =  thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(stringKey));
		}
	}
	
	/**
	 * Sets the stringkey for the current string
	 */
	private void SetStringKey() {
		GetCorrectKey();
	}
	
	/**
	 * Takes the current text and formats it into the closest match for the enums in the Key enum
	 */
	private void GetCorrectKey() {
		text = FormatStringKey(text);
		
		//go trough all the strings in every key
		foreach(string listKey in Enum.GetNames(typeof(Key))) {	
			if (text == listKey) {
				stringKey = (Key)Enum.Parse(typeof(Key), text);
				didTranslate = true;
				return;
			}
		}
		return;
	}
	
	/**
	 * Format the spaces before and after a word in the string
	 * @param keyWithSpaces is the string that the formatting is done on. E.g: " Start " becomes "Start"
	 * @return the new formatted string
	 */
	private string FormatStringKey(string keyWithSpaces) {
		return Regex.Replace(keyWithSpaces, @"\s+", String.Empty);
	}
}
