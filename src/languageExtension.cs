/*
 * Left returns the first n characters of a string. SetTranslatedText sends text to a label through
 * LanguageManager unless the label carries DisableTranslate or the text is null or empty.
 */
using TMPro;
using UnityEngine;



public static class languageExtension
{
    public static string Left(this string s, int n)
    {
        return s.Substring(0, n);
    }

    public static void SetTranslatedText(this TMP_Text s, string text)
    {
        if (s != null)
        {
            if (s.GetComponent<DisableTranslate>())
            {
                s.text = text;
            }
            else
            {
                // Empty text is set directly and the label is not tracked by LanguageManager.
                if (string.IsNullOrEmpty(text))
                {
                    s.text = text;
                }
                else
                {
                    LanguageManager.SetText(s, text);
                }
            }

        }
    }
}
