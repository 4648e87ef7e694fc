/*
 * Implements the achievement adapter on Steamworks.NET's SteamUserStats. Init registers three
 * Steam callbacks and requests the current stats. When stats for this app arrive, it calls the
 * owner's fetch callback, which pulls the flags through FetchAchievementList. UnlockAchievement
 * only sets the achievement locally and raises isSetAchievement. Update then calls StoreStats when
 * no store is pending, and the stored-result callback clears isStoring and triggers another fetch.
 * Achievement enum names are passed as Steam API names.
 */
using Steamworks;
using System;
using UnityEngine;

namespace Ixlevia
{
    /// <summary>
    /// Steam用の実績アダプター
    /// </summary>
    public class SteamAchievementAdapter : IAchievementAdapter
    {
        /// <summary>
        /// Built in Init from the app ID; every callback compares its m_nGameID with this and
        /// ignores events for other games.
        /// </summary>
        private ulong thisGamesId;                                 /// Steamで利用するID
        private bool isInitialized = false;                        /// 初期化フラグ
        /// <summary>
        /// True from an accepted StoreStats call until OnUserStatsStored arrives. While set, Update
        /// starts no further store.
        /// </summary>
        private bool isStoring = false;                         /// 保存中フラグ
        /// <summary>
        /// Set by each successful SetAchievement and cleared when StoreStats is accepted, so
        /// several unlocks between stores are persisted by one call.
        /// </summary>
        private bool isSetAchievement = false;                     /// 実績セットフラグ
        /// <summary>
        /// The delegates are kept in fields so the same instances can be passed to
        /// UnregisterCallback in OnDestroyed.
        /// </summary>
        private Action<UserStatsReceived_t> onUserStatsReceived;
        private Action<UserStatsStored_t> onUserStatsStored;
        private Action<UserAchievementStored_t> onUserAchievementStored;
        private Action fetchCallback;

        public SteamAchievementAdapter()
        {
        }

        public void Init()
        {
            // Returns before any delegate is assigned, so OnDestroyed later finds them null and
            // skips unregistering.
            if (SteamManager.Initialized == false)
            {
                Debug.LogError("SteamManager has not Initialized!!!!!");
                return;
            }

            // 各関数のアクションにコールバック関数を登録
            onUserStatsReceived = OnUserStatsReceived;
            onUserStatsStored = OnUserStatsStored;
            onUserAchievementStored = OnUserAchievementStored;

            // 処理を継続 ユーザーの統計やアチーブメントに対するすべての将来の変更は、Steamサーバーに着くと、以下のコールバック経由で利用できるようになります。
            SteamCallbacks.UserStatsReceived_t.RegisterCallback(onUserStatsReceived);      
            SteamCallbacks.UserStatsStored_t.RegisterCallback(onUserStatsStored);          
            SteamCallbacks.UserAchievementStored_t.RegisterCallback(onUserAchievementStored);  

            Debug.Log("do initialize!!");

            // Converted to ulong so it compares directly with the m_nGameID field of the
            // callbacks.
            thisGamesId = (ulong)new CGameID(SteamUtils.GetAppID());

            // A failed request leaves isInitialized false; OnDestroyed still unregisters the
            // callbacks set above.
            if (SteamUserStats.RequestCurrentStats() == false)
            {
                Debug.LogError("サーバーからユーザー情報が取得できませんでした。");
                return;
            }

            isInitialized = true;       // 初期化フラグがTrueになったら保存など
        }
        public void Update()
        {
            // When StoreStats returns false, both flags are unchanged and the store is retried
            // next frame.
            if (isStoring == false && isSetAchievement == true)
            {
                if(SteamUserStats.StoreStats())
                {
                    isSetAchievement = false;
                    isStoring = true;
                }
            }
        }

        /// <summary>
        /// 実績取得成功時の任意のコールバックをセット
        /// </summary>
        /// <param name="callback">コールバック</param>
        public void SetFetchCallback(Action callback)
        {
            if(fetchCallback != null)
            {
                Debug.Log("実績更新用のコールバックが多重に登録されようとしています。処理を見直してください。");
                return;
            }

            fetchCallback = callback;
        }

        /// <summary>
        /// 実績開放
        /// </summary>
        /// <param name="achievement">開放する実績</param>
        /// <returns>正常に処理が完了したかどうか</returns>
        public bool UnlockAchievement(Achievement achievement)
        {
            // SetAchievement changes only the local state; it is persisted later when Update calls
            // StoreStats.
            var success = SteamUserStats.SetAchievement(achievement.ToString());
            Debug.Log(achievement.ToString() + "  Unlock result => " + success);

            if (success)
            {
                isSetAchievement = true;
            }

            return success;
        }

        /// <summary>
        /// 実績リスト取得
        /// </summary>
        public bool[] FetchAchievementList()
        {
            // The array length follows Steam's achievement count, and each index is cast to
            // Achievement to get its API name. Example: a count of 10 checks enum values 0 to 9.
            // Entries whose GetAchievement call fails stay false.
            var numAchievement = SteamUserStats.GetNumAchievements();
            var achieved = new bool[numAchievement];

            bool isAchieved = false;

            for (var i = 0; i < numAchievement; i++)
            {
                Achievement achievement = (Achievement)i;
                var success = SteamUserStats.GetAchievement(achievement.ToString(), out isAchieved);
                if(success)
                {
                    achieved[i] = isAchieved;
                }
            }

            return achieved;
        }

        /// <summary>
        /// 各種コールバックの登録解除
        /// </summary>
        public void OnDestroyed()
        {
            // Only one delegate is tested because Init assigns all three together or none of them.
            if(onUserStatsReceived != null)
            {
                SteamCallbacks.UserStatsReceived_t.UnregisterCallback(onUserStatsReceived);       //コールバック関数の登録解除
                SteamCallbacks.UserStatsStored_t.UnregisterCallback(onUserStatsStored);           //登録解除
                SteamCallbacks.UserAchievementStored_t.UnregisterCallback(onUserAchievementStored);  //登録解除
                fetchCallback = null;
            }
        }

        public void ResetAchievement()
        {
            // The true argument resets achievements as well as stats. The following
            // RequestCurrentStats brings a UserStatsReceived callback, which refreshes the owner's
            // cache.
            SteamUserStats.ResetAllStats(true);

            SteamUserStats.RequestCurrentStats();
        }

        #region Callbacks

        /// <summary>
        /// ユーザー情報、ゲーム統計情報、アチーブメントが受信した時に呼ばれる処理
        /// </summary>
        /// <param name="pCallback">コールバックのポインタ</param>
        private void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            //  REQUIRED: Check if its your game
            if (pCallback.m_nGameID != thisGamesId)
            {
                return;
            }

            //EResultが== EResult.k_EResultOKの場合、ユーザーデータは安全にアクセスおよび修正するたにしようできます。
            if (pCallback.m_eResult == EResult.k_EResultOK)
            {
                // The fetch callback is called without a null check, so SetFetchCallback must run
                // before stats arrive; AchievementManager calls it immediately after Init.
                fetchCallback();
            }
            else
            {
                Debug.Log("ユーザー情報の更新に失敗しました");
            }
        }

        /// <summary>
        /// データがユーザーから注入されたストアデータに相当している時に呼ばれる処理
        /// </summary>
        /// <param name="pCallback">コールバックのポインタ</param>
        private void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            //  REQUIRED: Check if its your game
            if (pCallback.m_nGameID != thisGamesId)
            {
                return;
            }

            // 成功メッセージの表示とコールバック
            if (pCallback.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("データの更新が完了");
            }
            else if (pCallback.m_eResult == EResult.k_EResultInvalidParam)
            {
                Debug.Log("何らかの理由でサーバに更新を拒否されました。");
            }
            else
            {
                Debug.Log("データの更新が失敗しました。");
            }

            // The cache is re-fetched after every store attempt, successful or not. isStoring is
            // then cleared so Update may store again.
            fetchCallback();        // コールバックの呼び出し
            isStoring = false;
        }

        /// <summary>
        /// ステータスまたはアチーブメントが変わったときに呼ばれる処理
        /// </summary>
        /// <param name="pCallback">コールバックのポインタ</param>
        private void OnUserAchievementStored(UserAchievementStored_t pCallback)
        {
            //  REQUIRED: Check if its your game
            if (pCallback.m_nGameID != thisGamesId)
            {
                return;
            }
            Debug.Log("実績が解除されたようです" + pCallback.m_rgchAchievementName);

            //解除したアチーブメント名が通知される
            bool achievedVal = false;
            SteamUserStats.GetAchievement(pCallback.m_rgchAchievementName, out achievedVal);
        }
        #endregion callbacks
    }
}
