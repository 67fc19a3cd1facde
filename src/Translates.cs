/*
 * Maps each normalized key to its per-language strings, built from a CSV resource. Load takes the
 * first row as the header: column 0 is the key column, and the other columns are language codes
 * copied into languages. Each later row adds its normalized first cell as the key and maps header
 * column i to cell i.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;

using Newtonsoft.Json.Linq;
using Encoding = System.Text.Encoding;

[Serializable]
public class Translates : Dictionary<string, Dictionary<string, string>>
{
    public string[] languages;

    public static Translates Load(string path)
    {
        var text = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        Translates obj = new Translates();
        string[][] data = CsvParser2.Parse(text.ToString());
        string[] rowKeys = null;

        foreach (var row in data)
        {
            if (rowKeys == null)
            {
                rowKeys = row;
                // Header "key,en,de" gives languages ["en","de"].
                obj.languages = new string[rowKeys.Length - 1];
                for (int i = 1; i < rowKeys.Length; i++)
                {
                    obj.languages[i - 1] = rowKeys[i];
                }
            }
            else
            {
                Dictionary<string, string> translatedEntry = null;
                for (int i = 0; i < row.Length; i++)
                {
                    if (translatedEntry == null)
                    {
                        translatedEntry = new Dictionary<string, string>();
                        // Add throws on a duplicate normalized key. The catch abandons that row,
                        // so the first occurrence is kept.
                        try
                        {
                            var key = LanguageManager.ParseKey(row[0]);
                            obj.Add(key, translatedEntry);

                        }
                        catch (Exception)
                        {
                            break;
                        }

                    }
                    else
                    {

                        // Row "hello,Hello,Hallo" gives {en:"Hello", de:"Hallo"}. A shorter row
                        // leaves out languages, which getValues fills with the key.
                        translatedEntry.Add(rowKeys[i], row[i]);
                    }
                }
            }

        }
        return obj;
    }
    public void Save(string csvPath)
    {
    }
}
