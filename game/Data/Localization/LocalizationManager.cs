using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;

namespace Data.Localization
{
    /// <summary>
    /// Holds the localisation strings of every language and the language the player chose. The
    /// strings come from the server (UpdateLocalization); until they arrive the game has the few it
    /// ships (Resources/Localization.json: the start's popups and the splash), and for any key
    /// they lack, a lookup returns the key itself, so a missing string shows up instead of failing.
    /// The server content is a JSON object with one table per language, named after
    /// LocalizationLanguage or by its two-letter code: {"English": {"key": "text"}, "ru": {...}}.
    /// </summary>
    public class LocalizationManager : Singleton<LocalizationManager>
    {
        /// <summary>
        /// PlayerPrefs key of the chosen language, stored as the enum's int value.
        /// </summary>
        private const string LANGUAGE_PREFS_KEY = "LocalizationLanguage";

        /// <summary>
        /// How long UpdateLocalization waits for the server before it gives up, in seconds.
        /// </summary>
        private const float UPDATE_TIMEOUT = 30f;

        private const LocalizationLanguage DEFAULT_LANGUAGE = LocalizationLanguage.English;

        /// <summary>
        /// The resource of the strings shown before the server's arrive, in the server's form.
        /// </summary>
        private const string SHIPPED_STRINGS = "Localization";

        private Dictionary<LocalizationLanguage, Dictionary<string, string>> strings =
            new Dictionary<LocalizationLanguage, Dictionary<string, string>>();

        private LocalizationLanguage current = DEFAULT_LANGUAGE;

        /// <summary>
        /// Raised when the language changes and when new strings arrive, so every shown text can
        /// translate itself again.
        /// </summary>
        public event Action OnLocalizationLanguageChanged;

        public LocalizationLanguage Current
        {
            get { return current; }
        }

        /// <summary>
        /// Restores the language saved by ChangeLocalizationLanguage (English when none was saved
        /// or the saved value is unknown). The string tables start with the shipped strings; the
        /// server's tables replace them.
        /// </summary>
        public void Init()
        {
            strings = new Dictionary<LocalizationLanguage, Dictionary<string, string>>();
            current = DEFAULT_LANGUAGE;

            TextAsset shipped = Resources.Load<TextAsset>(SHIPPED_STRINGS);
            if (shipped != null)
            {
                ApplyContent(shipped.text);
            }

            if (PlayerPrefs.HasKey(LANGUAGE_PREFS_KEY))
            {
                int saved = PlayerPrefs.GetInt(LANGUAGE_PREFS_KEY);
                if (Enum.IsDefined(typeof(LocalizationLanguage), saved))
                {
                    current = (LocalizationLanguage)saved;
                }
            }
        }

        /// <summary>
        /// Loads the strings from the server and replaces the tables of the languages it sends.
        /// Ends when they are applied, or after UPDATE_TIMEOUT seconds when the server answers
        /// nothing (GetLocalization calls back only on success); the old strings stay then.
        /// </summary>
        public IEnumerator UpdateLocalization()
        {
            bool loaded = false;
            float deadline = Time.realtimeSinceStartup + UPDATE_TIMEOUT;

            Singleton<NewServerManager>.Instance.GetLocalization(content =>
            {
                ApplyContent(content);
                loaded = true;
            });

            yield return new WaitUntil(() => loaded || Time.realtimeSinceStartup >= deadline);

            if (!loaded)
            {
                Debug.LogError("Localization was not loaded from the server");
            }
        }

        /// <summary>
        /// The text of the key in the current language, else in English, else the key itself.
        /// </summary>
        public string GetLocalizedText(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            string text;
            if (TryGet(current, key, out text) || TryGet(DEFAULT_LANGUAGE, key, out text))
            {
                return text;
            }

            return key;
        }

        /// <summary>
        /// The text of the key in the default language (English), whatever the player chose; used
        /// where the text is sent to analytics. Falls back to the key itself.
        /// </summary>
        public string GetLocalizedTextByDefault(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            string text;
            if (TryGet(DEFAULT_LANGUAGE, key, out text))
            {
                return text;
            }

            return key;
        }

        /// <summary>
        /// Switches the language, saves the choice and tells every listener. Choosing the current
        /// language does nothing.
        /// </summary>
        public void ChangeLocalizationLanguage(LocalizationLanguage language)
        {
            if (language == current)
            {
                return;
            }

            current = language;
            PlayerPrefs.SetInt(LANGUAGE_PREFS_KEY, (int)language);
            PlayerPrefs.Save();

            OnLocalizationLanguageChanged?.Invoke();
        }

        private bool TryGet(LocalizationLanguage language, string key, out string text)
        {
            text = null;
            Dictionary<string, string> table;
            return strings.TryGetValue(language, out table) && table.TryGetValue(key, out text) && text != null;
        }

        /// <summary>
        /// Parses the server content; a table whose language is unknown is skipped, and content
        /// that is no JSON object leaves the tables as they were.
        /// </summary>
        private void ApplyContent(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                Debug.LogError("Localization content is empty");
                return;
            }

            JObject root;
            try
            {
                root = JObject.Parse(content);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Can't parse localization content: {0}", e.Message);
                return;
            }

            foreach (var languageTable in root.Properties())
            {
                LocalizationLanguage language;
                if (!TryParseLanguage(languageTable.Name, out language))
                {
                    Debug.LogWarningFormat("Unknown localization language {0}", languageTable.Name);
                    continue;
                }

                JObject table = languageTable.Value as JObject;
                if (table == null)
                {
                    continue;
                }

                var texts = new Dictionary<string, string>();
                foreach (var text in table.Properties())
                {
                    texts[text.Name] = text.Value.Type == JTokenType.Null ? null : text.Value.ToString();
                }

                strings[language] = texts;
            }

            OnLocalizationLanguageChanged?.Invoke();
        }

        private static bool TryParseLanguage(string name, out LocalizationLanguage language)
        {
            switch (name.ToLowerInvariant())
            {
                case "en":
                    language = LocalizationLanguage.English;
                    return true;
                case "ru":
                    language = LocalizationLanguage.Russian;
                    return true;
            }

            return Enum.TryParse(name, true, out language) && Enum.IsDefined(typeof(LocalizationLanguage), language);
        }
    }
}
