/*
 * Connects a language dropdown to LanguageManager. OnEnable selects the entry for the current
 * code, and the setLanguage overloads apply a choice by display name or by index.
 */
using Beldera;
using TMPro;
using UnityEngine;

public class LanguageManagerSelectConnector : MonoBehaviour
{
    [System.Serializable]
    public struct LangSetup
    {
        public string name;
        public string code;
    }

    [SerializeField]
    public LangSetup[] languages;

    public TMP_Dropdown dropdown;

    /// <summary>
    /// Matches a display name to its code. Unmatched input is used as a code itself, so "de" stays
    /// "de".
    /// </summary>
    public void setLanguage(string lang)
    {
        foreach (var pair in languages)
        {
            if (pair.name.Equals(lang))
            {
                LanguageManager.SetLangCode(pair.code);
                return;
            }
        }
        LanguageManager.SetLangCode(lang);
    }

    public void OnEnable()
    {
        if (dropdown != null)
        {
            var code = LanguageManager.langCode;

            // Dropdown option order must follow the languages array, because the index is used in
            // both directions.
            for (int i = 0; i < languages.Length; i++)
            {
                if (languages[i].code.Equals(code))
                {
                    dropdown.value = i;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// lang must be a valid index into languages.
    /// </summary>
    public void setLanguage(int lang)
    {
        LanguageManager.SetLangCode(languages[lang].code);
    }
}
