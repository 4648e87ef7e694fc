/*
 * Unlocks game achievements through AchievementManager.UnlockAchievement. Each private Release
 * method unlocks one Achievement value, and the three public entry points decide which of them to
 * call. CheckClearAchievement runs for a finished game and gates some unlocks on the difficulty
 * flags. ThemeReleaseAchievement maps a theme number to an unlock. CheckStageClearStateAchievement
 * scans the saved clear flags. Unlock results are discarded, so calling again for an achievement
 * that is already unlocked is left to the manager's cached check.
 */
using Ixlevia;
using UnityEngine;

public class AchievementChecker
{
    /// <summary>
    /// Compared with &lt;=, so a clear time of exactly 480 still earns the fast-clear achievement;
    /// the unit is whatever the caller measures clear_time in.
    /// </summary>
    private static readonly float BORDER_TIME = 480.0f;
    /// <summary>
    /// Compared with &gt;=, so a score of 1190 qualifies and 1189 does not.
    /// </summary>
    private static readonly int BORDER_SCORE = 1190;

    public static void CheckFirstComp()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_1);

        EditorLog("achievement_1 clear");
    }

    private static void ReleaseFirstClear()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_2);

        EditorLog("achievement_2 clear");
    }

    private static void ReleaseFirstThemeReleased()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_3);

        EditorLog("achievement_3 clear");
    }

    private static void ReleaseSecondThemeReleased()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_4);

        EditorLog("achievement_4 clear");
    }

    private static void ReleaseNoHint()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_5);

        EditorLog("achievement_5 clear");
    }

    private static void ReleaseNoRedo()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_6);

        EditorLog("achievement_6 clear");
    }

    private static void ReleaseFasterTime()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_7);

        EditorLog("achievement_7 clear");
    }

    private static void ReleaseHigherScore()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_8);

        EditorLog("achievement_8 clear");
    }

    private static void ReleaseAllHardMode()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_9);

        EditorLog("achievement_9 clear");
    }

    private static void ReleaseAllClear()
    {
        AchievementManager.UnlockAchievement(Achievement.ACHIEVEMENT_10);

        EditorLog("achievement_10 clear");
    }

    /// <summary>
    /// Only theme numbers 2 and 3 unlock anything; 1 and every other value fall through without
    /// effect.
    /// </summary>
    public static void ThemeReleaseAchievement(int theme_num)
    {
        if (theme_num == 2)
            ReleaseFirstThemeReleased();
        else if (theme_num == 3)
            ReleaseSecondThemeReleased();
    }

    /// <summary>
    /// The first-clear unlock is unconditional. isNormal and isHard are tested separately: no-hint
    /// and no-redo need normal mode, while the time and score thresholds need hard mode. Example: a
    /// hard clear in 470 with score 1200 unlocks first clear, fast time and high score, even if no
    /// hints were used.
    /// </summary>
    public static void CheckClearAchievement(bool is_no_hint, bool is_no_redo, float clear_time, int clear_score, bool isHard, bool isNormal)
    {
        // クリアしたので、クリア実績を解除
        ReleaseFirstClear();

        // ノーヒントクリアしているかどうか
        if (is_no_hint && isNormal)
            ReleaseNoHint();

        // ノーリクリアしているかどうか
        if (is_no_redo && isNormal)
            ReleaseNoRedo();
        
        // クリア時間が基準以内なら
        if (clear_time <= BORDER_TIME && isHard)
            ReleaseFasterTime();

        // スコアが基準以上なら
        if (clear_score >= BORDER_SCORE && isHard)
            ReleaseHigherScore();
    }

    public static void CheckStageClearStateAchievement()
    {
        var sm = SavedataManager.GetSavedataManager();

        var isAllStageClear = true;
        var isFinished = true;

        // Stages 1 to 100 are checked. Any uncleared stage falsifies isAllStageClear, but only one
        // numbered 31 or higher falsifies isFinished and stops the scan. Example: only stage 5
        // uncleared gives the hard-mode-all unlock but not the all-clear one. Example: stage 40
        // uncleared gives neither.
        for(int i=1;i<=100;i++)
        {
            // 制限時間クリアあり
            if(sm.GetClearFlag(i) == false)
            {
                isAllStageClear = false;

                //31面目移行は制限時間クリアは今回の実装なし
                if(i >= 31)
                {
                    isFinished = false;
                    break;
                }
            }
        }

        // 制限時間クリアなし
        if(isFinished)
        {
            ReleaseAllHardMode();
        }

        // 全面クリア
        if(isAllStageClear)
        {
            ReleaseAllClear();
        }
    }

    static void EditorLog(string str)
    {
    }
}
