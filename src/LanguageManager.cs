/*
 * Persistent singleton that translates TextMeshPro labels from a CSV table loaded through
 * Translates. Text set via SetText goes to OnTextChanged, which stores one Text entry per label
 * holding that key's translations and any format arguments. A change of langCode, whether through
 * SetLangCode or a direct assignment noticed in Update, re-renders every stored entry, and so does
 * each scene load. Labels found destroyed during a re-render are queued and purged in the next
 * Update. getValues runs init on first use, so translations can be requested before Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AdvancedInspector;
using Beldera;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UE;
using PridaVia;
using TMPro;

public class LanguageManager : Singleton<LanguageManager>
{
    /// <summary>
    /// Resource path of the CSV TextAsset passed to Translates.Load.
    /// </summary>
    public string csvPath = "languages";

    public bool disableMark = false;
    public bool autoSaveNewStrings = false;

    [Inspect]
    string actualLangCode = "en";

    private readonly Dictionary<TMP_Text, Text> texts = new Dictionary<TMP_Text, Text>();


    [SerializeField]
    public LangCodePair[] languageCodes;

    [Serializable]
    public class LangCodePair
    {
        public SystemLanguage language;
        public string code;

        override
        public string ToString()
        {
            return code + " - " + language.ToString();
        }
    }

    public Translates data = null;

    /// <summary>
    /// Current language code, shared by every Text entry and by TranslatedText.
    /// </summary>
    public static string langCode = "en";

    private void Awake()
    {
        // A duplicate manager destroys itself at once, so only Instance survives and runs init.
        if (Instance != this)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            init();
        }
    }

    private void Start()
    {
        // Re-renders all known labels after each scene load. updateLanguage's optional parameters
        // match the sceneLoaded signature.
        SceneManager.sceneLoaded += updateLanguage;
    }

    public static void SetText(TMP_Text obj, string text)
    {
        Instance.OnTextChanged(obj, text);
    }

    public class Text
    {
        public string displayed;
        public Dictionary<string, string> translations;
        public bool useFormating;
        public object[] formatData;
        public string original;
        public string actualLangCode = langCode;

        public Text(string key, bool useFormating, params object[] formatData)
        {
            original = key;
            translations = Instance.getValues(key);
            this.useFormating = useFormating;
            this.formatData = formatData;
            if (useFormating)
            {
                // formatData fills the {0}, {1} placeholders.
                displayed = string.Format(translations[langCode], formatData);
            }
            else
            {
                displayed = translations[langCode];
            }
        }

        public void Update(TMP_Text text)
        {
            // Destroyed labels are queued instead of removed because this runs inside
            // updateLanguage's loop over texts, and changing the dictionary there would break the
            // enumeration.
            if (text.IsDestroyed() || text.gameObject == null)
            {
                textToRemove.Push(text);
            }
            else
            {
                // Formatting is redone from the stored arguments, so placeholders are filled again
                // in the new language.
                displayed = useFormating ? string.Format(translations[langCode], formatData) : translations[langCode];
                actualLangCode = langCode;
                text.text = displayed;
            }
        }
    }


    /// <summary>
    /// The code is saved under "language" so that init restores it on the next launch, and then
    /// labels are re-rendered immediately.
    /// </summary>
    public static void SetLangCode(string lang)
    {
        langCode = lang;
        PlayerPrefs.SetString("language", lang);
        Instance.updateLanguage();
    }

    bool initialized = false;

    /// <summary>
    /// The language comes from the saved PlayerPrefs value, else the code mapped to the system
    /// language in LanguageManagerSetup, else "en". A code missing from the CSV header falls back
    /// to "en". For example, system French mapped to "fr" with no saved value gives "fr", or "en"
    /// if the header lacks fr.
    /// </summary>
    void init()
    {
        // Set first. getValues checks this flag to run init lazily.
        initialized = true;
        DontDestroyOnLoad(gameObject);

        Debug.Log("language " + Application.systemLanguage);
        ASDK.instance.initFont();

        string defaultLang = "en";
        if (LanguageManagerSetup.Instance != null)
        {
            var pair = LanguageManagerSetup.Instance.languageCodes;

            for (int i = 0; i < pair.Length; i++)
            {
                if (pair[i].language == Application.systemLanguage)
                {
                    defaultLang = pair[i].code;
                    break;
                }
            }
        }

        langCode = PlayerPrefs.GetString("language", defaultLang);
        data = Translates.Load(csvPath);

        if (!ArrayUtils.Contains(data.languages, langCode))
        {
            langCode = "en";
        }
        updateLanguage();
    }

    private void Update()
    {
        // Catches assignments to langCode that bypass SetLangCode.
        if (!actualLangCode.Equals(langCode))
        {
            updateLanguage();
        }

        while (textToRemove.Count != 0)
        {
            texts.Remove(textToRemove.Pop());
        }
    }

    /// <summary>
    /// A "|" separates the key from comma-separated arguments: "score {0}|42" gives key "score {0}"
    /// with arguments ["42"]. A tracked label is rebuilt when the incoming key differs from the
    /// entry's displayed text. If they match, it is only re-rendered when its language is stale.
    /// </summary>
    private void OnTextChanged(TMP_Text text, string newText)
    {
        // Two labels take fixed Chinese texts, in Chinese only.
        if (langCode == "zh" && newText == ("Original"))
        {
            newText = ("原始");
        }
        else if (langCode == "zh" && newText == "Shield")
        {
            newText = ("盾牌");
        }

        {
            // Null becomes empty so Split works, which yields a single empty key.
            if (newText == null)
                newText = string.Empty;

            // Opted-out labels get the raw string, including any "|" part, and are not tracked.
            if (text.GetComponent<DisableTranslate>() != null)
            {
                text.text = newText;
                return;
            }

            var str = newText.Split('|');
            var useFormating = str.Length > 1;

            // Arguments stay strings. Only the segment after the first "|" is used.
            object[] formatData = useFormating ? str[1].Split(',') : null;

            if (!texts.ContainsKey(text))
            {
                Text tx = new Text(str[0], useFormating, formatData);
                texts.Add(text, tx);
                tx.Update(text);
            }
            else
            {
                var localized = texts[text];
                if (!str[0].Equals(localized.displayed))
                {
                    localized = new Text(str[0], useFormating, formatData);
                    texts[text] = localized;
                    localized.Update(text);
                }
                else
                {
                    if (localized.actualLangCode != langCode)
                    {
                        localized.Update(text);
                    }
                }

            }
        }
    }
    public static readonly Stack<TMP_Text> textToRemove = new Stack<TMP_Text>();
    public void updateLanguage(Scene scene = default(Scene), LoadSceneMode mode = LoadSceneMode.Single)
    {
        foreach (var item in texts)
        {
            item.Value.Update(item.Key);
        }
        actualLangCode = langCode;
    }

    /// <summary>
    /// Lowercases, trims and strips line breaks: " Hello\r\nWorld " becomes "helloworld".
    /// </summary>
    public static string ParseKey(string key)
    {
        return Regex.Replace(key.ToLower().Trim(), @"\r\n?|\n", string.Empty);
    }

    /// <summary>
    /// Looks up the normalized key. An unknown key gets a new row mapping every language to the raw
    /// key, and that row is added to data, so later lookups hit it. For example, "Play" missing
    /// from the CSV becomes {en:"Play", de:"Play"}. Returns null only when data is null.
    /// </summary>
    public Dictionary<string, string> getValues(string key)
    {

        if (!initialized)
        {
            init();
        }
        var parsedKey = ParseKey(key);

        if (data == null)
            return null;

        Dictionary<string, string> translations = null;
        if (data.ContainsKey(parsedKey))
        {
            translations = data[parsedKey];
            // A row shorter than the header shows the key in the languages it lacks.
            foreach (var d in data.languages)
            {
                if (!translations.ContainsKey(d))
                    translations.Add(d, key);
            }
        }
        else
        {
            translations = new Dictionary<string, string>();
            foreach (var d in data.languages)
            {
                translations.Add(d, key);
            }

            data.Add(parsedKey, translations);
        }
        return translations;
    }

    public string Translated(string key)
    {
        // Without a loaded table the key itself is shown.
        if (data == null)
            return key;

        return getValues(key)[langCode];
    }
}
