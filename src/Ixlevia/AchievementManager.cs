/*
 * Exposes achievements through static methods on a single scene-persistent MonoBehaviour that
 * wraps a platform adapter. Awake keeps the first instance and discards later ones. Start creates
 * a Steam adapter, initializes it and registers FetchAchievementList, which caches unlocked flags
 * in achievementList. The unlock and query methods read that cache and return false until the
 * first fetch has arrived. Update pumps the adapter each frame, and OnDestroy releases it.
 */
using UnityEngine;

/// <summary>
/// Ixlevia用の実績管理
/// </summary>
namespace Ixlevia
{
    /// <summary>
    /// 実績管理クラス
    /// </summary>
    public class AchievementManager : MonoBehaviour
    {
        /// <summary>
        /// The surviving component. While it is null, UnlockAchievement and IsUnlockAchievement
        /// return false and ResetAchievement does nothing.
        /// </summary>
        private static AchievementManager instance = null;

        /// <summary>
        /// Steam、XBOXLive、PSNなどの各プラットフォーム用実績アダプター
        /// </summary>
        private IAchievementAdapter achievementAdapter;

        /// <summary>
        /// ユーザーの実績リスト
        /// </summary>
        private bool[] achievementList;

		[SerializeField]
		private bool isNeedResetAchievement = false;

        #region MonoBehaviour

        /// <summary>
        /// この時点ではPlatformAPIはまだ未初期化です。
        /// </summary>
        void Awake()
        {
			if(instance != null)
			{
				// Destroy(this) removes only this component, not its GameObject. The warning names
				// the GameObject that holds the kept instance.
				Destroy(this);
				Debug.LogWarning("AchievementAdapter は既に他のGameObjectにアタッチされているため、コンポーネントを破棄しました。 アタッチされているGameObjectは " + instance.gameObject.name + " です。\nこの警告はDontDestroyOnLoadしたGameObjectにアタッチ後、別のSceneでもAchievementManagerのインスタンスを作成した時などに出ます。");
				return;
			}

			instance = this;
            // Unity applies this to the component's GameObject, which must be a root object for it
            // to survive scene loads.
            DontDestroyOnLoad(this);
        }

		/// <summary>
		/// この時点でPlatformAPIは初期化されている事が保証されている。
		/// </summary>
		void Start()
		{
            Init();
		}

        /// <summary>
        /// シーン遷移時の後始末が必要な物
        /// </summary>
        void OnDestroy()
        {
            if (achievementAdapter != null)
            {
                achievementAdapter.OnDestroyed();
                achievementAdapter = null;
            }

            // Clears the static slot only for the kept instance. A duplicate destroyed in Awake
            // therefore leaves the live one registered.
            if (instance.Equals(this))
            {
                instance = null;
            }
        }

        /// <summary>
        /// 初期化はここで行う
        /// </summary>
        void Init()
        {
            // Returns early when an adapter already exists, so Init never creates or registers a
            // second one.
            if(achievementAdapter != null)
            {
                return;
            }

            // 実績アダプターを取得する
            achievementAdapter = new SteamAchievementAdapter();

            // 実績アダプターが取得できなかったら何もしない
            if (achievementAdapter == null)
            {
				Debug.Log("achievementAdapter is not exist, Because Editor mode.");
                return;
            }

            achievementAdapter.Init(); // リソース等の初期化
            // achievementList stays null until the adapter invokes this callback, so unlocks
            // requested before the first fetch return false.
            achievementAdapter.SetFetchCallback(FetchAchievementList); // 実績取得完了時のコールバック（任意）
        }

        /// <summary>
        /// 実績アダプターのフレーム毎処理がある場合、Updateで更新する
        /// </summary>
        void Update()
        {
			if(achievementAdapter == null)
			{
				return;
			}

            achievementAdapter.Update();
        }

		#endregion MonoBehaviour

		#region Public

		/// <summary>
		/// 実績解除する
		/// Steamの場合、即時は反映されない
		/// </summary>
		/// <param name="achievement">開放する実績</param>
		public static bool UnlockAchievement(Achievement achievement)
		{
			if (instance == null)
			{
				Debug.Log("AchievementManager instance dont exist.");
				return false;
			}

            // The static wrapper's result is false whenever no instance, no adapter or no cached
            // list exists yet.
            return instance._UnlockAchievement(achievement);
		}

		/// <summary>
		/// 実績が解除されているかどうか
		/// </summary>
		/// <param name="achievement">確認する実績</param>
		/// <returns>解除済みならtrue</returns>
		public static bool IsUnlockAchievement(Achievement achievement)
		{
			if (instance == null)
			{
				return false;
			}

            return instance._IsUnlockAchievement(achievement);
		}

        /// <summary>
        /// 実績を初期化する。デバック処理との見分けが難しいため(Ixlevia上では殆ど使わないメソッドのため)、オプションのCHEATのResetAchievement機能からしか使わないように。
        /// </summary>
        public static void ResetAchievement()
        {
            if (instance == null)
            {
                Debug.Log("resetAchievement Invalid. Because instance is null.");
                return;
            }

            if (instance.achievementAdapter == null)
            {
                Debug.Log("resetAchievement Invalid. Because achievementAdapter is null.");
                return;
            }

            // The adapter re-requests stats after resetting, and the cache is replaced when they
            // arrive through the fetch callback.
            instance.achievementAdapter.ResetAchievement();
        }

        #endregion Public

        #region Private

        /// <summary>
        /// 実績解除する
        /// Steamの場合、即時は反映されない
        /// </summary>
        /// <param name="achievement">開放する実績</param>
        bool _UnlockAchievement(Achievement achievement)
        {
            if(achievementAdapter == null)
			{
				Debug.Log("achievementAdapter is not exist, Because Editor mode.");
				return false;
			}

			if (achievementList == null)
			{
				return false;
			}

			if (achievementList.Length == 0)
			{
				return false;
			}

			// The enum's integer value indexes the cache and must be below the fetched length. An
			// achievement already marked true returns true without calling the platform. A fresh
			// unlock is not written into the cache here; it shows up after the adapter's next
			// fetch.
			if (achievementList[(int)achievement] == true)
			{
				return true;
			}

            return achievementAdapter.UnlockAchievement(achievement);
        }

        /// <summary>
        /// プラットフォームから実績リストを取得
        /// </summary>
        void FetchAchievementList()
        {
            if (achievementAdapter == null)
            {
                Debug.Log("achievementAdapter is not exist, Because Editor mode.");
                return;
            }

            // Replaces the whole cache with the adapter's new array rather than merging.
            achievementList = achievementAdapter.FetchAchievementList();
        }

		/// <summary>
		/// 実績が解除されているかどうか
		/// </summary>
		/// <param name="achievement">確認する実績</param>
		/// <returns>解除済みならtrue</returns>
		bool _IsUnlockAchievement(Achievement achievement)
		{
			if (achievementAdapter == null)
			{
                Debug.Log("achievementAdapter is not exist, Because Editor mode.");
                return false;
			}

			if (achievementList == null)
			{
				return false;
			}

			if (achievementList.Length == 0)
			{
				return false;
			}

			// Reports only the cached flag, so it can lag behind a recent unlock until the next
			// fetch.
			return achievementList[(int)achievement];
        }

        #endregion Private
    }
}
