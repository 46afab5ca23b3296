// Stand-in for the localization package's LanguageCode enum (the languages the game names).
public enum LanguageCode {
    EN, FR, DE, NL, ES, PT, IT, RU, ZH, ZH_TW, JA
}
