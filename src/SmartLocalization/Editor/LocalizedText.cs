/*
 * Keeps a UI Text showing the string for localizedKey in the current language. Start subscribes to
 * the language manager's change event and fills the text once, each later change rewrites it, and
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        public string localizedKey = "INSERT_KEY_HERE";
        private Text textObject;

        private void Start()
        {
            textObject = GetComponent<Text>();
            LanguageManager languageManager = LanguageManager.Instance;		

            languageManager.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(languageManager);
        }

        private void OnDestroy()
        {
            // Unsubscribes only while a manager still exists.
            if (LanguageManager.HasInstance)
            {
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
            }
        }

        private void OnChangeLanguage(LanguageManager languageManager)
        {
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }
    }
}
