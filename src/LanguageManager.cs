/*
 * Works out which language the game uses and which font goes with it. The saved setting is read
 * first. Only when that setting is -1 does the code detect a language: it asks Steam when
 * SteamManager reports it is initialized, and otherwise reads the current .NET culture name. It
 * then stores the result, so detection runs once. Any detected language that is not recognized
 * becomes English, and GetFont picks a font resource from the current language.
 */
using Steamworks;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanguageManager
{
    //デバイスの言語から設定言語を判断する
    private static LangName GetSystemLanguageFromDevice()
    {
        // This is only a starting value, because both branches below overwrite it.
        SystemLanguage lang = SystemLanguage.English;
        //Steamから言語取得
        if (!SetSystemLanguageBySteam(ref lang)) 
        {
            //無理だったらMPFから言語取得
            lang = GetSystemLanguage_MPF();
        }
        switch (lang)
        {
            case SystemLanguage.Japanese:
                return LangName.ja;
            case SystemLanguage.ChineseSimplified:
                return LangName.zh_CN;
            case SystemLanguage.ChineseTraditional:
                return LangName.zh_TW;
            case SystemLanguage.English:
            default:
                return LangName.en;
        }
    }

    //Steamから言語取得
    //trueを返すと取得成功
    private static bool SetSystemLanguageBySteam(ref SystemLanguage lang)
    {
        if (!SteamManager.Initialized) 
        { 
            return false; 
        }
        string steamLanguage = SteamApps.GetCurrentGameLanguage();
        // These are Steam's lowercase language names. Any other name gives English and still
        // returns true, so the culture fallback runs only when Steam is not initialized.
        switch (steamLanguage)
        {
            case "japanese":
                lang = SystemLanguage.Japanese;
                break;
            case "tchinese":
                lang = SystemLanguage.ChineseTraditional;
                break;
            case "schinese":
                lang = SystemLanguage.ChineseSimplified;
                break;
            default:
                lang = SystemLanguage.English;
                break;
        }
        return true;
    }

    private static SystemLanguage GetSystemLanguage_MPF()
    {
        SystemLanguage lang = SystemLanguage.English;
        if (System.Globalization.CultureInfo.CurrentCulture.Name.AnyEqual("ja", "ja-JP", "JP"))
        {
            lang = SystemLanguage.Japanese;
        }
        else if (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh"))
        {
            // Only these four names give Simplified. Every other name containing "zh" falls
            // through to Traditional.
            if (System.Globalization.CultureInfo.CurrentCulture.Name.AnyEqual("zh-CHS", "zh-Hans", "zh-CN", "zh-SG"))
            {
                lang = SystemLanguage.ChineseSimplified;
            }
            else
            {
                lang = SystemLanguage.ChineseTraditional;
            }
        }
        else
        {
            // Any culture name that is not Japanese and does not contain "zh" ends here as
            // English.
            lang = SystemLanguage.English;
        }

        return lang;
    }

    //をいをいをい俺の言語設定見えるかよ
    //気軽に使わないで欲しいなぁおいおいおい
    public static int GetSystemLanguage()
    {
        SavedataManager sd = SavedataManager.GetSavedataManager();
        // A value of -1 means no language has been stored yet.
        int savedata_lang = sd.GetLanguageSetting();

        //初プレイ唯一のまだ言語設定していないときワンチャン
        if (savedata_lang == -1)
        {
            //デバイスの言語設定を取得（Steam無しでもやってくれてるから安心してくれていいよ）
            LangName lang = GetSystemLanguageFromDevice();

            //mpfにセーブデータ設定書き込んでそれから取得すれば絶対大丈夫！
            sd.SetLanguageSetting((int)lang);
            // The value is saved at once, so later calls read it back instead of detecting again.
            sd.ConfirmSave();

            //最初の言語設定を返す兼現在の言語の情報を返す
            return (int)lang;
        }

        //現在の言語の情報を返す
        return savedata_lang;

    }

    /// <summary>
    /// セーブデータに言語設定保存＋ゲーム中に変更した場合に使用してくだされ
    /// </summary>
    public static void SetSystemLanguage(int lang)
    {
        SavedataManager sd = SavedataManager.GetSavedataManager();
        sd.SetLanguageSetting(lang);
    }

    /// <summary>
    /// 量産型言語管理人
    /// </summary>
    public static Font GetFont()
    {
        // This goes through GetSystemLanguage, so the first call may also detect the language and
        // save it.
        return GetFontWithLangName((LangName)GetSystemLanguage());
    }

    /// <summary>
    /// 任意の言語フォント取得
    /// </summary>
    public static Font GetFontWithLangName(LangName lang)
    {
        string fontpath = "fonts/";
        // Only zh_CN has its own font. ja, en and zh_TW all load the other path through
        // AssetLoader.
        switch (lang)
        {
            case LangName.zh_CN:
                fontpath += "FOTC-ARCUHEIGBBOLD";
                break;
            default:
                fontpath += "A-OTF-FolkPro-Bold";
                break;
        }

        return AssetLoader.Load<Font>(fontpath);
    }


    //マジで日英中繁ってこの順なのなんで？中日異なのなんで？←国際ルール
    //っていうのもあるけど別の理由がった気がした<忘れた！
    //Steamの言い訳
    public enum LangName
    {
        /// <summary>
        /// The values follow declaration order (ja 0, en 1, zh_CN 2, zh_TW 3), and these ints are
        /// what GetSystemLanguage stores in the save data and returns.
        /// </summary>
        ja,
        en,
        zh_CN,
        zh_TW,
    }
}
