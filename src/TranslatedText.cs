/*
 * Unity UI Text whose text setter treats the assigned string as a translation key. updateValue
 * fetches that key's language row from LanguageManager, and showLang writes the entry for the
 * current langCode into base.text. setTextByTranslator writes base.text directly, without lookup.
 * Setting test copies testText through the setter once, also in edit mode. replaceText swaps an
 * existing Text for this component on the same GameObject, carrying over its display settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UE;

[ExecuteInEditMode]
public class TranslatedText : Text
{
    private Dictionary<string, string> values;

    protected override void Start()
    {
        base.Start();
    }

    public bool test = false;

    public void Update()
    {
        if (test)
        {
            this.text = testText;
            test = false;
        }
    }

    /// <summary>
    /// Reading returns the displayed translation. The key is kept in originalString.
    /// </summary>
    public override string text
    {
        get
        {
            return base.text;
        }
        set
        {
            updateValue(value);
            showLang();
        }
    }

    public new Color color
    {
        get
        {
            return base.color;
        }
        set
        {
            base.color = value;
        }
    }

    public void setTextByTranslator(string value)
    {
        base.text = value;
    }

    string originalString = string.Empty;
    public string testText = string.Empty;

    public static TranslatedText replaceText(Text old)
    {
        // Settings are copied to locals first, since the old component is gone after
        // DestroyImmediate.
        string text = old.text;
        Color color = old.color;
        TextAnchor tAnchor = old.alignment;
        Font font = old.font;
        int fontSize = old.fontSize;
        FontStyle fStyle = old.fontStyle;
        HorizontalWrapMode horOverflow = old.horizontalOverflow;
        float lineSpace = old.lineSpacing;
        bool resizeBestFit = old.resizeTextForBestFit;
        int reMaxSize = old.resizeTextMaxSize;
        int reMinSize = old.resizeTextMinSize;
        bool supportRich = old.supportRichText;
        VerticalWrapMode vertOverflow = old.verticalOverflow;

        var go = old.gameObject;
        // Removed immediately rather than at end of frame, so AddComponent runs on a GameObject
        // without it.
        DestroyImmediate(old, true);
        var text2 = go.AddComponent<TranslatedText>();

        text2.text = text;
        text2.color = color;
        text2.alignment = tAnchor;
        text2.font = font;
        text2.fontSize = fontSize;
        text2.fontStyle = fStyle;
        text2.horizontalOverflow = horOverflow;
        text2.lineSpacing = lineSpace;
        text2.resizeTextForBestFit = resizeBestFit;
        text2.resizeTextMaxSize = reMaxSize;
        text2.resizeTextMinSize = reMinSize;
        text2.supportRichText = supportRich;
        text2.text = text;
        text2.verticalOverflow = vertOverflow;

        return text2;
    }

    private void init()
    {
        updateValue(this.text);
    }

    bool initialized = false;
    public void showLang()
    {
        // init uses the current displayed text as the key, for example a string set in the
        // inspector.
        if (!initialized || values == null)
        {
            init();
        }

        // With key "Play" and langCode "de", shows values["de"]. An empty key leaves base.text
        // unchanged.
        if (originalString != null && originalString.Length != 0 && values != null)
            base.text = values[LanguageManager.langCode];
    }

    public void updateValue(string str)
    {
        originalString = str;
        // A null or empty key keeps the previous values but clears originalString, so showLang
        // skips the write.
        if (str != null && str.Length != 0)
            values = LanguageManager.Instance.getValues(originalString);

        initialized = true;
    }
}
