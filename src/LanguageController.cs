/*
 * Picks a language once, from the saved index or else from the device's system language. It then
 * records the original text of every TextMeshPro element so that text can serve as the
 * localization key. Start applies the chosen language, and SwitchLanguage moves to the next
 * language in the list. After each change, every recorded element is rewritten from its key.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;

public class LanguageController : MonoBehaviour
{
    private TextMeshProUGUI[] textElements;

    private LanguageManager lang;

    private static LanguageController _instance;

    private int currentLang;

    /// <summary>
    /// The position in this array is the language index stored in PlayerPrefs, and Awake's
    /// system-language mapping uses the same order.
    /// </summary>
    private string[] languages = new string[]
    {
        "en",
        "zh-CHT",
        "pt-BR",
        "ko-KR",
        "es",
        "ru",
        "th",
        "pl",
        "de"
    };

    private string language = "en";

    /// <summary>
    /// Parallel to textElements, holding each element's text as captured on first scan and used
    /// later as its translation key.
    /// </summary>
    private string[] keyArray;

    public static LanguageController instance
    {
        get
        {
            return LanguageController._instance;
        }
    }

    private void Awake()
    {
        LanguageController._instance = this;
        this.FindAllTMP();
        // On the first run there is no saved index, so it is derived from the system language and
        // stored. Ukrainian shares the Russian entry.
        this.currentLang = PlayerPrefs.GetInt("current_lang", -1);
        if (this.currentLang == -1)
        {
            if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                this.currentLang = 1;
            }
            else if (Application.systemLanguage == SystemLanguage.Portuguese)
            {
                this.currentLang = 2;
            }
            else if (Application.systemLanguage == SystemLanguage.Korean)
            {
                this.currentLang = 3;
            }
            else if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                this.currentLang = 4;
            }
            else if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian)
            {
                this.currentLang = 5;
            }
            else if (Application.systemLanguage == SystemLanguage.Thai)
            {
                this.currentLang = 6;
            }
            else if (Application.systemLanguage == SystemLanguage.Polish)
            {
                this.currentLang = 7;
            }
            else if (Application.systemLanguage == SystemLanguage.German)
            {
                this.currentLang = 8;
            }
            else
            {
                this.currentLang = 0;
            }
            PlayerPrefs.SetInt("current_lang", this.currentLang);
        }
        // Saved indexes beyond the list fall back to English.
        if (this.currentLang > 8)
        {
            this.currentLang = 0;
        }
    }

    private void FindAllTMP()
    {
        if (this.textElements == null)
        {
            // FindObjectsOfTypeAll also returns inactive objects and prefab assets, so text on
            // hidden panels is captured too. This runs only once, because later scans would read
            // already-translated text as keys.
            this.textElements = (Resources.FindObjectsOfTypeAll<TextMeshProUGUI>() as TextMeshProUGUI[]);
            this.keyArray = new string[this.textElements.Length];
            for (int i = 0; i < this.textElements.Length; i++)
            {
                this.keyArray[i] = this.textElements[i].text;
            }
        }
    }

    private void Start()
    {
        this.lang = LanguageManager.Instance;
        // Index 0 skips ChangeLanguage and keeps whatever language the manager starts with.
        if (this.currentLang != 0)
        {
            this.language = this.languages[this.currentLang % this.languages.Length];
            this.lang.ChangeLanguage(this.language);
        }
        this.LanguageUpdate(true);
        MyAnalytics.LogSuccess("StartLang_" + this.language);
    }

    public void SwitchLanguage()
    {
        // The in-memory index keeps growing while lookups wrap with modulo, and the stored value
        // is reduced to range. For example, index 8 becomes 9, which maps to 0, English.
        this.currentLang++;
        this.language = this.languages[this.currentLang % this.languages.Length];
        this.lang.ChangeLanguage(this.language);
        PlayerPrefs.SetInt("current_lang", this.currentLang % this.languages.Length);
        this.LanguageUpdate(false);
    }

    /// <summary>
    /// Falls back to the key itself when no translation exists.
    /// </summary>
    public string Translate(string str)
    {
        return (this.lang.GetTextValue(str) != null) ? this.lang.GetTextValue(str) : str;
    }

    private void LanguageUpdate(bool init = false)
    {
        for (int i = 0; i < this.textElements.Length; i++)
        {
            // Elements whose captured text was empty are left untouched. A missing translation
            // restores the original key text.
            if (!(this.keyArray[i] == string.Empty))
            {
                string textValue = this.lang.GetTextValue(this.keyArray[i]);
                if (textValue != null)
                {
                    this.textElements[i].text = textValue;
                }
                else
                {
                    this.textElements[i].text = this.keyArray[i];
                }
            }
        }
    }
}
