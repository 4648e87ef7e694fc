/// <summary>
/// Display languages, with the same values as LanguageManager.LangName and the saved language
/// setting.
/// </summary>
public enum Language
{
    Japanese = 0,
    English = 1,
    SimplifiedChinese = 2,
    Taiwanese = 3
}
