/*
 * Stores localization settings as an asset and turns language code strings into LanguageCode
 * values.
 */
using UnityEngine;

using System;

[System.Serializable]
public class LocalizationSettings : ScriptableObject
{
    public string[] sheetTitles;
	public bool useSystemLanguagePerDefault = true;
    public string defaultLangCode = "EN";
	
	public static LanguageCode GetLanguageEnum(string langCode)
    {
        langCode = langCode.ToUpper();

        foreach (LanguageCode language in Enum.GetValues(typeof(LanguageCode)))
        {
            // Adding string.Empty yields the member's name, so "en" upper-cased to "EN" matches
            // LanguageCode.EN.
            if (language + string.Empty == langCode)
            {
                return language;
            }
        }
        // Unknown codes log and fall back to EN.
        Debug.LogError("ERORR: There is no language: [" + langCode + "]");
        return LanguageCode.EN;
    }
}
