/*
 * Caches player settings and per-stage records kept in PlayerPrefs, so most keys are read only
 * once per run. Each getter loads its key on first use, while the field still holds its sentinel
 * (-1, or -2 for the clear-statistics fields), and uses a default if the key is missing. Setters
 * update both the field and PlayerPrefs, most of them only when the value changes. Writes stay in
 * PlayerPrefs' memory until ConfirmSave flushes them. GetSavedataManager finds or creates the
 * persistent instance that holds this cache.
 */
using System.Linq;
using UnityEngine;

/**
 * sessionごとにPlayerPrefsにアクセスするのはパフォーマンス、Webビルド共に低いため、キャッシュを実装する.
 */
public class SavedataManager : MonoBehaviour
{
    // セーブデータ.
    
    /**
     * カーソル速度
     * 0: 遅い
     * 1: 中間
     * 2: 速い
     */
    private int cursor_speed = -1;
    
    /**
     * ゲームルール
     * 0: 列移動不可
     * 1: 列移動可
     */
    private int MovableColumn = -1;
    
    /**
     * ゲームルール
     * 0: ヒント非表示
     * 1: ヒント表示
     */
    private int Hint = -1;
    
    /**
     * キーバインド
     * 0: 矢印キー
     * 1: WASD
     */
    private int KeyBind = -1;
    
    /**
     * オプション
     * 0 ~ 4:
     * 各要素 / 4
     * デフォルト: 3/4
     */
    private int bgm_volume = -1;
    
    /**
     * オプション
     * 0 ~ 4: 
     * 各要素 / 4
     * デフォルト: 3/4
     */
    private int se_volume = -1;

    /**
     * 100ステージ分の最速クリアタイム.
     * -1: 未読み込み
     */
    private float[] time = Enumerable.Repeat(-1.0f, 100).ToArray();

    /**
     * 100ステージ分の最高スコア.
     */
    private int[] score = Enumerable.Repeat(-1, 100).ToArray();

    /**
     * ステージ選択のために使う予定。
     */
    private int[] clear_flag = Enumerable.Repeat(-1, 100).ToArray();
    
    /**
     * 選択中のテーマ
     * 0: 深海の空間
     * 1: 傷ついた少女の空間
     * 2: 楽園の空間
     * 3: ??の空間
     */
    private int theme = -1;
    
    /**
     * 解放済みテーマの数
     * 1: 外装の空間のみ
     * ...
     */
    private int released_theme_num = -1;

    /**
     * ダイアログ表示に使うフラグ
     */
    private int theme_release_flag = -1;
    
    /**
     * 言語設定
     * 0: 日本語
     * 1: 英語
     * -1: 初期状態
     */
    private int language = -1;

    /**
     * 最後に遊んだステージ
     */
    private int last_select_stage = -1;
    
    /**
     * 初クリア(ゲーム内容に関する統計用)
     */
    private int first_clear = -2;

    /**
     * 直前にクリアしたステージ (ゲーム内容に関する統計用)
     */
    private int last_clear = -2;
    
    /**
     * 一度でもゲームをプレイしたか.
     */
    private int finish_tutorial = -1;

    /**
     * アチーブメントに使うフラグ
     */
    private int achievement_first_comp = -1;
    /// <summary>
    /// As with achievement_first_comp, -1 means not yet read, and 0 or 1 is the stored flag. The
    /// setters below only ever store 1, so this class never clears an earned achievement.
    /// </summary>
    private int achievement_no_hint = -1;
    private int achievement_no_redo = -1;
    
    /**
     * キーバインド
     * true: 矢印キー,
     * false: WASD
     */
    private bool bkeybind = true;
    
    void Awake()
    {
        // Keeping the object across scene loads keeps the cache too, so values read in one scene
        // are not read from PlayerPrefs again in the next.
        DontDestroyOnLoad(this);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static SavedataManager GetSavedataManager()
    {
        SavedataManager savedataManager = null;
        // GameObject.Find sees only active objects. "(Clone)" is the name Unity gives the prefab
        // copy made below, so later calls find that copy instead of making another.
        GameObject managerObj = GameObject.Find("SavedataManager");
        if (managerObj != null)
        {
            savedataManager = managerObj.GetComponent<SavedataManager>();
        }

        if (savedataManager == null)
        {
            managerObj = GameObject.Find("SavedataManager(Clone)");
            if (managerObj != null)
            {
                savedataManager = managerObj.GetComponent<SavedataManager>();
            }
        }


        if (savedataManager == null)
        {
            savedataManager = Instantiate((GameObject) Resources.Load("Prefabs/SavedataManager"))
                .GetComponent<SavedataManager>();
        }
        
        return savedataManager;
    }

    #region ConfirmSave
    
    /**
     * セーブ
     */
    public void ConfirmSave()
    {
        // The setters only change PlayerPrefs in memory; PlayerPrefs.Save writes all pending
        // changes to storage.
        PlayerPrefs.Save();
    }
    
    #endregion
    
    #region CursorSpeed
    
    /**
     * カーソル速度の書き込み
     * param 0 ~ 2.
     */
    public void SetCursorSpeed(int param)
    {
        // Compared against the cache, which is -1 until GetCursorSpeed has run, so the first set
        // after start always writes, even when the stored value is the same. No range check is
        // made.
        if (cursor_speed != param)
        {
            cursor_speed = param;
            PlayerPrefs.SetInt("cursor_speed", param);
        }
    }

    /**
     * カーソル速度の読み込み
     * @return 0 ~ 2.
     */
    public int GetCursorSpeed()
    {
        if (cursor_speed == -1)
        {
            // キーがなかったら2を返す。
            cursor_speed = PlayerPrefs.GetInt("cursor_speed", 2);
        }
        
        return cursor_speed;
    }
    
    #endregion
    
    #region MovableColumn
    
    /**
     * 列移動設定の書き込み
     * param true or false.
     */
    public void SetMovableColumn(bool param)
    {
        // Compared with the stored value, read first if it is not cached yet.
        if (GetMovableColumn() != param)
        {
            MovableColumn = param ? 1 : 0;
            PlayerPrefs.SetInt("movable_column", MovableColumn);
        }
    }

    /**
     * 列移動設定の読み込み
     * @return true or false.
     */
    public bool GetMovableColumn()
    {
        if (MovableColumn == -1)
        {
            // キーがなかったら0を返す.
            MovableColumn = PlayerPrefs.GetInt("movable_column", 0);
        }
        
        // Any stored value other than 1 reads as false.
        return MovableColumn == 1;
    }
    
    #endregion
    
    #region HintSaver
    
    /**
     * ヒント書き込み、
     * param true or false.
     */
    public void SetShowHint(bool param)
    {
        // The boolean setters compare with the getter, which loads the stored value first, so
        // setting the value already saved writes nothing.
        if (GetShowHint() != param)
        {
            Hint = param ? 1 : 0;
            PlayerPrefs.SetInt("show_hint", Hint);
        }
    }

    /**
     * ヒントの読み込み
     */
    public bool GetShowHint()
    {
        if (Hint == -1)
        {
            // キーがなかったら1（表示あり）を返す.
            Hint = PlayerPrefs.GetInt("show_hint", 1);
        }
        
        return Hint == 1;
    }
    
    #endregion

    #region KeyBindSaver

    public void SetKeyBind(bool param)
    {
        if (GetKeyBind() != param)
        {
            KeyBind = param ? 1 : 0;
            PlayerPrefs.SetInt("key_bind", KeyBind);
        }
    }

    /**
     * キーバインドの読み込み
     */
    public bool GetKeyBind()
    {
        if (KeyBind == -1)
        {
            // キーがなかったら0(矢印キー)を返す.
            KeyBind = PlayerPrefs.GetInt("key_bind", 0);
        }
        
        return KeyBind == 1;
    }

    public bool GetArrowWASD()
    {
        // Built only from the cached KeyBind, without reading PlayerPrefs: 0 gives true, 1 gives
        // false, any other value keeps the last result, and while KeyBind is still -1 it returns
        // true. Once the key is loaded, it is the inverse of GetKeyBind.
        if (KeyBind != -1)
        {
            if (KeyBind == 0)
            {
                bkeybind = true;
            }
            else if (KeyBind == 1)
            {
                bkeybind = false;
            }
        }
        else
        {
            bkeybind = true;
        }

        return bkeybind;
    }

    #endregion
    
    #region BGMVolume

    /**
     * BGM音量の書き込み
     */
    public void SetBGMVolume(int param)
    {
        // No range check is made here; callers must keep to the 0 to 4 steps given in the field
        // note.
        if (bgm_volume != param)
        {
            bgm_volume = param;
            PlayerPrefs.SetInt("bgm_volume", param);
        }
    }

    public int GetBGMVolume()
    {
        if (bgm_volume == -1)
        {
            // nullだったら3を返す。
            bgm_volume = PlayerPrefs.GetInt("bgm_volume", 3);
        }

        return bgm_volume;
    }

    #endregion

    #region SEVolume
    
    /**
     * SE音量の書き込み
     */
    public void SetSEVolume(int param)
    {
        if (se_volume != param)
        {
            se_volume = param;
            PlayerPrefs.SetInt("se_volume", param);
        }
    }

    public int GetSEVolume()
    {
        if (se_volume == -1)
        {
            // nullだったら3を返す。
            se_volume = PlayerPrefs.GetInt("se_volume", 3);
        }

        return se_volume;
    }

    #endregion
    
    #region Theme

    /**
     * 選択中のテーマの書き込み
     */
    public void SetTheme(int param)
    {
        if (theme != param)
        {
            theme = param;
            PlayerPrefs.SetInt("theme_setting", param);
        }
    }

    public int GetTheme()
    {
        if (theme == -1)
        {
            // nullだったら0を返す。
            theme = PlayerPrefs.GetInt("theme_setting", 0);
        }

        return theme;
    }

    #endregion
    
    #region ReleasedThemeNum

    /**
     * 解放済みテーマの数の書き込み
     */
    public void SetReleasedThemeNum(int param)
    {
        if (released_theme_num != param)
        {
            released_theme_num = param;
            PlayerPrefs.SetInt("released_theme_num", released_theme_num);
        }
    }

    public int GetReleasedThemeNum()
    {
        if (released_theme_num == -1)
        {
            // nullだったら1を返す。
            released_theme_num = PlayerPrefs.GetInt("released_theme_num", 1);
        }

        return released_theme_num;
    }
    #endregion

    #region NewReleasedThemeNum

    /**
     * テーマ解放フラグの書き込み
     */
    public void SetThemeReleaseFlag(int param)
    {
        if (theme_release_flag != param)
        {
            theme_release_flag = param;
            PlayerPrefs.SetInt("theme_release_flag", theme_release_flag);
        }
    }

    public int GetThemeReleaseFlag()
    {
        if (theme_release_flag == -1)
        {
            // nullだったら0を返す。
            theme_release_flag = PlayerPrefs.GetInt("theme_release_flag", 0);
        }

        return theme_release_flag;
    }
    #endregion

    #region LanguageSetting

    /**
     * 言語設定の書き込み
     */
    public void SetLanguageSetting(int param)
    {
        if (language != param)
        {
            language = param;
            PlayerPrefs.SetInt("language_setting", param);
        }
    }

    /**
     * 言語設定の読み込み
     */
    public int GetLanguageSetting()
    {
        if (language == -1)
        {
            // The default equals the not-loaded sentinel. So while no language is saved, every
            // call reads PlayerPrefs again and returns -1, until SetLanguageSetting stores another
            // value.
            language = PlayerPrefs.GetInt("language_setting", -1);
        }

        return language;
    }

    #endregion

    #region LastSelectStage

    /**
     * 最後に遊んだステージの書き込み
     */
    public void SetLastSelectStage(int param)
    {
        if (last_select_stage != param)
        {
            last_select_stage = param;
            PlayerPrefs.SetInt("last_select_stage", param);
        }
    }

    /**
     * 最後に遊んだステージの読み込み
     */
    public int GetLastSelectStage()
    {
        if (last_select_stage == -1)
        {
            // With nothing saved, the last stage reads as 1, matching the 1-based stage numbers
            // used below.
            last_select_stage = PlayerPrefs.GetInt("last_select_stage", 1);
        }

        return last_select_stage;
    }

    #endregion

    #region FirstClear

    /**
     * 初クリアの書き込み
     */
    public void SetFirstClear(int param)
    {
        // Unlike most setters, this always writes, even when the value is unchanged.
        first_clear = param;
        PlayerPrefs.SetInt("first_clear", param);
    }

    public void ResetFirstClear()
    {
        // -1 is the stored "none" value while -2 means not loaded, so a reset leaves the cache
        // counted as loaded. It also flushes to storage at once.
        first_clear = -1;
        PlayerPrefs.SetInt("first_clear", -1);
        ConfirmSave();
    }

    /**
     * 初クリアの読み込み
     */
    public int GetFirstClear()
    {
        // The -2 sentinel is needed because -1 is a real stored value: after a reset, the cache
        // holds -1 and this returns it without touching PlayerPrefs.
        if (first_clear == -2)
        {
            first_clear = PlayerPrefs.GetInt("first_clear", -1);
        }

        return first_clear;
    }

    #endregion

    #region LastClear

    /**
     * 直前にクリアしたステージの書き込み
     */
    public void SetLastClear(int param)
    {
        last_clear = param;
        PlayerPrefs.SetInt("last_clear", param);
    }

    public void ResetLastClear()
    {
        last_clear = -1;
        PlayerPrefs.SetInt("last_clear", -1);
        ConfirmSave();
    }

    /**
     * 直前にクリアしたステージの読み込み
     */
    public int GetLastClear()
    {
        if (last_clear == -2)
        {
            last_clear = PlayerPrefs.GetInt("last_clear", -1);
        }

        return last_clear;
    }

    #endregion

    #region ClearFlag

    /**
     * クリアフラグを保存.
     */
    public void SetClearFlag(bool _param, int stage_num)
    {
        int param = _param ? 1 : 0;
        // stage_num is 1-based and maps to index stage_num - 1, so only 1 to 100 fit the arrays.
        // Stage 3 uses index 2 and key "clear_flag_3"; 0 or 101 throws IndexOutOfRangeException.
        if (clear_flag[stage_num - 1] != param)
        {
            clear_flag[stage_num - 1] = param;
            PlayerPrefs.SetInt("clear_flag_" + stage_num, param);
        }
    }

    /**
     * クリアフラグを取得.
     */
    public bool GetClearFlag(int stage_num)
    {
        // -1 marks an unloaded entry; a missing key loads as 0, meaning not cleared.
        if (clear_flag[stage_num - 1] == -1)
        {
            clear_flag[stage_num - 1] = PlayerPrefs.GetInt("clear_flag_" + stage_num, 0);
        }

        return clear_flag[stage_num - 1] == 1;
    }

    #endregion

    #region ClearTime

    /**
     * 最速クリアをChangeする。
     */
    public void SetBestClearTimeIfNeed(float param, int stage_num)
    {
        var best_time = GetBestClearTime(stage_num);
        // Only a strictly faster time replaces the record. A stage with no saved time reads as
        // 5999, so its first finish under that is kept. With a best of 62.5, a time of 60 is saved
        // and 62.5 is not.
        if (best_time > param)
        {
            time[stage_num - 1] = param;
            PlayerPrefs.SetFloat("clear_time_" + stage_num, param);
        }
    }

    public float GetBestClearTime(int stage_num)
    {
        // The array starts filled with exactly -1.0f, so an exact comparison detects entries that
        // were never loaded.
        if (time[stage_num - 1] == -1)
        {
            time[stage_num - 1] = PlayerPrefs.GetFloat("clear_time_" + stage_num, 5999.0f);
        }

        return time[stage_num - 1];
    }

    #endregion

    #region Score

    /**
     * 最高スコアを更新する
     */
    public void SetBestScoreIfNeed(int param, int stage_num)
    {
        var best_score = GetBestScore(stage_num);
        // Only a strictly higher score is saved; with no record the best reads as 0, so a first
        // score of 0 is not written.
        if (best_score < param)
        {
            score[stage_num - 1] = param;
            PlayerPrefs.SetInt("best_score_" + stage_num, param);
        }
    }

    public int GetBestScore(int stage_num)
    {
        if (score[stage_num - 1] == -1)
        {
            score[stage_num - 1] = PlayerPrefs.GetInt("best_score_" + stage_num, 0);
        }

        return score[stage_num - 1];
    }

    #endregion

    #region finishTutorial
    
    /**
     * チュートリアル完了の書き込み
     */
    public void SetFinishTutorial(bool param)
    {
        if (GetFinishTutorial() != param)
        {
            finish_tutorial = param ? 1 : 0;
            PlayerPrefs.SetInt("finish_tutorial", finish_tutorial);
        }
    }

    /**
     * チュートリアル完了の読み込み
     */
    public bool GetFinishTutorial()
    {
        if (finish_tutorial == -1)
        {
            finish_tutorial = PlayerPrefs.GetInt("finish_tutorial", 0);
        }

        return finish_tutorial == 1;
    }
    #endregion

    #region achievement

    public void SetAchievementFirstComp()
    {
        // Checks only the cache, so before the flag is loaded it writes 1 again even when 1 is
        // already stored; the stored result is the same.
        if (achievement_first_comp != 1)
        {
            achievement_first_comp = 1;
            PlayerPrefs.SetInt("achievement_first_comp", achievement_first_comp);
        }
    }

    public bool GetAchievementFirstComp()
    {
        if (achievement_first_comp == -1)
        {
            achievement_first_comp = PlayerPrefs.GetInt("achievement_first_comp", 0);
        }

        return achievement_first_comp == 1;
    }

    public void SetAchievementNoHint()
    {
        if (achievement_no_hint != 1)
        {
            achievement_no_hint = 1;
            PlayerPrefs.SetInt("achievement_no_hint", achievement_no_hint);
        }
    }

    public bool GetAchievementNoHint()
    {
        if (achievement_no_hint == -1)
        {
            achievement_no_hint = PlayerPrefs.GetInt("achievement_no_hint", 0);
        }

        return achievement_no_hint == 1;
    }

    public void SetAchievementNoRedo()
    {
        if (achievement_no_redo != 1)
        {
            achievement_no_redo = 1;
            PlayerPrefs.SetInt("achievement_no_redo", achievement_no_redo);
        }
    }

    public bool GetAchievementNoRedo()
    {
        if (achievement_no_redo == -1)
        {
            achievement_no_redo = PlayerPrefs.GetInt("achievement_no_redo", 0);
        }

        return achievement_no_redo == 1;
    }

    #endregion
}
