/*
 * Static lookup of localized strings, read as TextAssets from Language/ under Resources. The
 * static constructor reads the language list, loads the first language's key=value file as the
 * default dictionary and switches to the system language. Get looks a key up in the current
 * dictionary, then in the default one.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Localization
{
    private static readonly List<string> mLanguages = new List<string>();
    private static readonly Dictionary<string, string> mDefaultDictionary = new Dictionary<string, string>();
    private static Dictionary<string, string> mDictionary = null;

    private static readonly string ResPath = "Language/";
    private static string mDefaultLanguage = "English";
    private static string mCurrLanguage = "English";

    private static readonly string mPrefsKey = "Language";

    static Localization() {
        LoadLanguages("Localization", mLanguages);
        LoadDictionary(mDefaultLanguage, mDefaultDictionary);
        // Runs last so the default dictionary and language list are in place. An unknown system
        // language leaves the default active, because mCurrLanguage starts at the default.
        SwitchLanguage(Application.systemLanguage.ToString());
    }

    private static void LoadLanguages(string file, List<string> vs) {
        // One language name per line; the first becomes default and current, and an empty file
        // falls back to the initial English.
        using (StringReader reader = new StringReader(Resources.Load<TextAsset>(ResPath + file).text)) {
            while (reader.Peek() > 0) {
                vs.Add(reader.ReadLine());
            }
            if (vs.Count == 0) {
                vs.Add(mDefaultLanguage);
            }
            mDefaultLanguage = mCurrLanguage = vs[0];
        }
    }

    private static void LoadDictionary(string file, Dictionary<string, string> keyValues) {
        char[] CharSplitWord = new char[] { '=' };
        using (StringReader reader = new StringReader(Resources.Load<TextAsset>(ResPath + file).text)) {
            while (reader.Peek() > 0) {
                string s = reader.ReadLine();
                if (s == null) { return; }
                if (s.StartsWith("//")) { continue; }
                // Splits at the first '=' only, so values may contain '='; lines without '=' or
                // with '=' at either end are skipped, a repeated key keeps its last value, and a
                // literal backslash-n becomes a newline.
                string[] keyValue = s.Split(CharSplitWord, 2, System.StringSplitOptions.RemoveEmptyEntries);
                if (keyValue.Length == 2) {
                    string key = keyValue[0].Trim();
                    string value = keyValue[1].Trim().Replace("\\n", "\n");
                    keyValues[key] = value;
                }
            }
        }
    }

    public static void SwitchLanguage(string lang) {
        // Unknown names are ignored. The default language reuses the preloaded dictionary, and any
        // other is read from its own file only when it is not already current; the result is
        // stored in PlayerPrefs.
        if (! mLanguages.Contains(lang)) { return; }

        if (lang == mDefaultLanguage) {
            mCurrLanguage = mDefaultLanguage;
            mDictionary = mDefaultDictionary;
        } else if (mCurrLanguage != lang) {
            mCurrLanguage = lang;
            
            mDictionary = new Dictionary<string, string>();
            LoadDictionary(lang, mDictionary);
        }

        PlayerPrefs.SetString(mPrefsKey, mCurrLanguage);
    }


    public static string Get(string key) {
        if (key == null) { return ""; }
        // Text without the IDS_ prefix passes through unchanged, so Get("Score") returns "Score";
        // a missing key falls back to the default language, then to the key itself.
        if (string.IsNullOrEmpty(key) || !key.StartsWith("IDS_")) { return key; }
        string value;
        if (mDictionary != null && mDictionary.TryGetValue(key, out value)) { return value; }
        if (mDefaultDictionary != null && mDefaultDictionary.TryGetValue(key, out value)) { return value; }
        return key;
    }
    
}
