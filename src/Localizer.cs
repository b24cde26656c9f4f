using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

/**
 * This class is used to translate text for a TextMesh
 */
public class Localizer : MonoBehaviour {
	
	public Key stringKey;
	
	private TextMesh tMesh;
	
	private SmartLocalization.LanguageManager thisLanguageManager;
	
	private List<SmartCultureInfo> availableLanguages;
	
	// Use this for initialization
	void Start () {
		tMesh = this.gameObject.transform.GetComponent<TextMesh>();
		thisLanguageManager = LanguageManager.Instance;
		SmartLocalization.LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
		thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(stringKey));
		
		//Translate the string in the TextMesh
		if(tMesh != null && tMesh.text != thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(stringKey))) {	
			tMesh.text = thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(stringKey));
		}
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
		//Update the language in the textmesh when the language gets changed
		if(tMesh != null) {
			tMesh.text =  thisLanguageManager.GetTextValue(KeyParser.GetInstance().GetKey(stringKey));
		}
	}
}
