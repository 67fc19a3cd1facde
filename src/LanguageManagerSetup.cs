/*
 * Scriptable singleton holding the system-language to code pairs that LanguageManager.init uses to
 * choose the default.
 */
using Beldera;

using UnityEngine;

public class LanguageManagerSetup : SingletonScriptable<LanguageManagerSetup>
{
    [SerializeField]
    public LanguageManager.LangCodePair[] languageCodes;
}
