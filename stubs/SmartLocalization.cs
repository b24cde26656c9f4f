// Stand-in for the SmartLocalization plug-in: a language manager that reads plain "key=value"
// language files (one per language, named <code>.txt, e.g. en.txt) from the Localization folder
// next to the built program, looks up text and placeholder textures by key, and tells
// subscribers when the language changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager
    {
        // Only files named like a language code count as language files; others in the folder
        // (such as credits.txt) are left alone.
        private static readonly Regex languageFileName = new Regex("^[a-z]{2,3}(-[A-Za-z0-9]{2,8})*$");

        private static LanguageManager instance;

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        // The language loaded when the manager is first made.
        public string defaultLanguage = "en";

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        // Made on first use; it needs no scene object, so it is always available.
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.Load(instance.defaultLanguage);
                }
                return instance;
            }
        }

        /// <summary>Host side: forgets the manager, its language and listeners (a fresh start).</summary>
        public static void Reset()
        {
            instance = null;
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        private static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Localization"); }
        }

        public int NumberOfSupportedLanguages
        {
            get { return GetSupportedLanguages().Count; }
        }

        // One entry per language file present, ordered by language code.
        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            List<string> codes = new List<string>();
            if (Directory.Exists(Folder))
            {
                foreach (string file in Directory.GetFiles(Folder, "*.txt"))
                {
                    string code = Path.GetFileNameWithoutExtension(file);
                    if (languageFileName.IsMatch(code))
                    {
                        codes.Add(code);
                    }
                }
            }
            codes.Sort(StringComparer.Ordinal);

            List<SmartCultureInfo> cultures = new List<SmartCultureInfo>();
            foreach (string code in codes)
            {
                cultures.Add(new SmartCultureInfo(code));
            }
            return cultures;
        }

        // The system's UI culture if a language file exists for it (full name such as "sv-SE"
        // first, then the bare language "sv"), otherwise null.
        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            CultureInfo device = CultureInfo.CurrentUICulture;
            string[] candidates = { device.Name, device.TwoLetterISOLanguageName };
            List<SmartCultureInfo> supported = GetSupportedLanguages();
            foreach (string candidate in candidates)
            {
                foreach (SmartCultureInfo culture in supported)
                {
                    if (string.Equals(culture.languageCode, candidate, StringComparison.OrdinalIgnoreCase))
                    {
                        return culture;
                    }
                }
            }
            return null;
        }

        // The text for the key in the loaded language, or null if the key is missing.
        public string GetTextValue(string key)
        {
            string value;
            if (key != null && texts.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        // A blank placeholder texture named after the key's text value, or null if the key is
        // missing.
        public UnityEngine.Texture2D GetTexture(string key)
        {
            string value = GetTextValue(key);
            if (value == null)
            {
                return null;
            }
            return new UnityEngine.Texture2D(1, 1) { name = value };
        }

        public void ChangeLanguage(SmartCultureInfo culture)
        {
            if (culture != null)
            {
                ChangeLanguage(culture.languageCode);
            }
        }

        // Loads the language's file and tells the subscribers. An unsupported code keeps the
        // current language.
        public void ChangeLanguage(string languageCode)
        {
            if (!IsSupported(languageCode))
            {
                UnityEngine.Debug.LogWarning("Language not supported: " + languageCode);
                return;
            }
            Load(languageCode);
            if (OnChangeLanguage != null)
            {
                OnChangeLanguage(this);
            }
        }

        private bool IsSupported(string languageCode)
        {
            foreach (SmartCultureInfo culture in GetSupportedLanguages())
            {
                if (culture.languageCode == languageCode)
                {
                    return true;
                }
            }
            return false;
        }

        private void Load(string languageCode)
        {
            texts.Clear();
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);

            string path = Path.Combine(Folder, languageCode + ".txt");
            if (!File.Exists(path))
            {
                UnityEngine.Debug.LogWarning("Language file missing: " + path);
                return;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int equals = line.IndexOf('=');
                if (equals <= 0)
                {
                    continue;
                }
                string key = line.Substring(0, equals).Trim();
                texts[key] = Unescape(line.Substring(equals + 1).TrimEnd('\r'));
            }
        }

        // "\n" stands for a line break and "\\" for a backslash.
        private static string Unescape(string value)
        {
            StringBuilder result = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    char next = value[i + 1];
                    if (next == 'n')
                    {
                        result.Append('\n');
                        i++;
                        continue;
                    }
                    if (next == '\\')
                    {
                        result.Append('\\');
                        i++;
                        continue;
                    }
                }
                result.Append(value[i]);
            }
            return result.ToString();
        }
    }
}
