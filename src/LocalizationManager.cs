/*
 * Looks up UI texts by page and key, splitting the tab-separated resource on the first call only.
 * Turkish devices get the Turkish column and all others get English.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Texts come from Resources/texts: one line a text, with page, key, English and Turkish between tabs.
public static class LocalizationManager
{
    static List<string[]> texts;

    public static SystemLanguage language
    {
        get { return Application.systemLanguage == SystemLanguage.Turkish ? SystemLanguage.Turkish : SystemLanguage.English; }
    }

    public static string lang
    {
        get { return language == SystemLanguage.Turkish ? "tr-TR" : "en-US"; }
    }

    public static string GetLocalizedText(string key, int page)
    {
        if (texts == null)
            texts = Resources.Load<TextAsset>("texts").text.Split('\n').Select(line => line.TrimEnd('\r').Split('\t')).ToList();
        // Lines without exactly four fields, such as a blank trailing line, never match, and a key
        // that is not found comes back unchanged.
        string[] text = texts.Find(t => t.Length == 4 && t[0] == page.ToString() && t[1] == key);
        if (text == null) return key;
        return language == SystemLanguage.Turkish ? text[3] : text[2];
    }
}
