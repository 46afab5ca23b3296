// Stand-in for the localization package's Language class (not its code): texts from Resources/Languages/<CODE>.txt.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A language file holds one "key&lt;TAB&gt;text" line per text. The language chosen with
/// SwitchLanguage is kept in PlayerPrefs; otherwise it is LocalizationSettings' default code.
/// </summary>
public static class Language {
    const string PrefsKey = "language";

    static LanguageCode current;
    static Dictionary<string, string> texts;

    public static string Get(string key) {
        Load();
        string text;
        return key == null ? string.Empty : texts.TryGetValue(key, out text) ? text : key;
    }

    public static LanguageCode CurrentLanguage() {
        Load();
        return current;
    }

    /// <summary>The LanguageCode names that have a language file.</summary>
    public static IEnumerable<string> GetLanguages() {
        List<string> codes = new List<string>();
        foreach (LanguageCode code in Enum.GetValues(typeof(LanguageCode))) {
            if (LanguageFile(code) != null) codes.Add(code.ToString());
        }
        return codes;
    }

    /// <summary>False (and nothing changes) when the language has no file.</summary>
    public static bool SwitchLanguage(string langCode) {
        LanguageCode code = LocalizationSettings.GetLanguageEnum(langCode);
        if (LanguageFile(code) == null) {
            return false;
        }
        PlayerPrefs.SetString(PrefsKey, code.ToString());
        PlayerPrefs.Save();
        texts = null;
        Load();
        return true;
    }

    static TextAsset LanguageFile(LanguageCode code) {
        return Resources.Load("Languages/" + code) as TextAsset;
    }

    static void Load() {
        if (texts != null) {
            return;
        }
        string code = PlayerPrefs.HasKey(PrefsKey) ? PlayerPrefs.GetString(PrefsKey) : new LocalizationSettings().defaultLangCode;
        current = LocalizationSettings.GetLanguageEnum(code);
        texts = new Dictionary<string, string>();
        TextAsset file = LanguageFile(current);
        if (file == null) {
            return;
        }
        foreach (string line in file.text.Split('\n')) {
            int tab = line.IndexOf('\t');
            if (tab > 0) texts[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r');
        }
    }
}
