using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class LocalizeWidget : MonoBehaviour
{
	public Key stringKey;
	
	private UILabel label;
	
	// check the value of the key from the editor
	private void Start()
	{
		if(stringKey == Key.DoNotTranslate || stringKey == Key.none) {
			Debug.LogError("String == null/empty, from gameObject: " + this.gameObject.transform.name + ", with parent: " + this.gameObject.transform.parent.name);
		}
	}
	
	// set the label from the widget and subscribe to onchangelanguage event
	private void OnEnable()
	{
		UIWidget widget = this.GetComponent<UIWidget>();
		label = widget as UILabel;
		if(SmartLocalization.LanguageManager.HasInstance) {
			SmartLocalization.LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
		}
		if(label != null) {
			this.Translate();
		}
	}
	
	/**
	 * Unsubscribe from OnChangeLanguage
	 */
	private void OnDisable()
	{
		if(SmartLocalization.LanguageManager.HasInstance) {
			SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
		}
	}
	
	private void OnDestroy()
	{
		if(SmartLocalization.LanguageManager.HasInstance) {
			SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
		}
	}

	/**
	 * If the text is null set the key to none
	 * if the text is not null or the key is not DoNotTranslate or none, change the label to the text for the current language
	 * 		using the key.
	 */
	private void Translate()
	{
		if(label.text == null) {
			stringKey = Key.none;
		}
		
		if(stringKey == Key.DoNotTranslate || stringKey == Key.none) {
			return;
		}
		
		label.text = SmartLocalization.LanguageManager.Instance.GetTextValue(KeyParser.GetInstance().GetKey(this.stringKey));	
	}
	
	private void OnLanguageChanged(SmartLocalization.LanguageManager lm)
	{
		if(label != null) {
			this.Translate();
		}
	}
}
