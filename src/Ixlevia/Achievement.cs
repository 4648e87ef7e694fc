/*
 * Defines ten achievement IDs and an adapter interface that hides the SDK-specific access behind
 * one contract. Implementers are set up with Init, driven each frame with Update and torn down
 * with OnDestroyed. Achievements are fetched as a bool array, with a callback that is registered
 * separately through SetFetchCallback.
 */
using UnityEngine;

namespace Ixlevia
{
    ///
    /// アチーブメント定義
    ///       
    public enum Achievement
    {
        ACHIEVEMENT_1,
        ACHIEVEMENT_2,
        ACHIEVEMENT_3,
        ACHIEVEMENT_4,
        ACHIEVEMENT_5,
        ACHIEVEMENT_6,
        ACHIEVEMENT_7,
        ACHIEVEMENT_8,
        ACHIEVEMENT_9,
        ACHIEVEMENT_10,

        /// <summary>
        /// Gets the value 10, one past ACHIEVEMENT_10 (9), so it equals the number of real
        /// achievements and can serve as a count or array length.
        /// </summary>
        MaxNum,
    }

    //=========================================================================
    // SDKごとのアクセスを吸収して、アチーブメント管理を担うオブジェクト。
    // シーン遷移しても引き継いでOKです。継承物は各SDKに任せるだけの存在なので
    // だれも知らなくていい、彼らだけが知っている存在、とかそんな感じ
    //=========================================================================
    public interface IAchievementAdapter
    {
        void Init();

        void Update();

        /// <summary>
        /// Stores the action to run when a fetch finishes.
        /// </summary>
        void SetFetchCallback(System.Action callback);

        // アチーブメントの解除。今回は不要かもだけど、将来的には使用しそう
        bool UnlockAchievement(Achievement achievement);

        // アチーブメントリスト取得
        bool[] FetchAchievementList();

        void OnDestroyed();

        // アチーブメントをリセットする
        void ResetAchievement();
    };
}
