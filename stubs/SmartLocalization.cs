// Stand-in for Smart Localization (SmartLocalization.LanguageManager): texts by key from plain language files in Resources.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    /// <summary>
    /// Language files are TextAssets at Resources "Languages/&lt;code&gt;" (e.g.
    /// src/Resources/Languages/en.txt): one "key=value" a line, split at the first '='; blank lines
    /// and lines starting with '#' are skipped; "\n" in a value is a line break. English ("en") is
    /// loaded first. The manager lives on a hidden object, so a new scene starts over in English.
    /// </summary>
    public class LanguageManager : MonoBehaviour
    {
        public const string DefaultLanguage = "en";
        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("[LanguageManager]");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<LanguageManager>();
                    instance.ChangeLanguage(DefaultLanguage);
                }
                return instance;
            }
        }

        /// <summary>Loads the language's file; an unknown language is refused (logged) and the current one kept.</summary>
        public void ChangeLanguage(string languageCode)
        {
            var asset = Resources.Load<TextAsset>("Languages/" + languageCode);
            if (asset == null)
            {
                Debug.LogError("LanguageManager: no language file for '" + languageCode + "'");
                return;
            }
            texts.Clear();
            foreach (var raw in asset.text.Split('\n'))
            {
                var line = raw.TrimEnd('\r');
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line[0] == '#' || eq <= 0) continue;
                texts[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
        }

        /// <summary>The text for the key in the current language, or null when it has none.</summary>
        public string GetTextValue(string key) => key != null && texts.TryGetValue(key, out var v) ? v : null;
    }
}
