// Stand-in for the Steam client (Steamworks.NET API): app id, language and an in-memory achievement table.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8,
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        private readonly ulong id;

        public CGameID(AppId_t appId)
        {
            id = appId.m_AppId;
        }

        public static explicit operator ulong(CGameID gameId)
        {
            return gameId.id;
        }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
    }

    public static class SteamUtils
    {
        /// <summary>From the STEAM_APP_ID setting (default 1000000).</summary>
        public static AppId_t GetAppID()
        {
            uint id;
            if (!uint.TryParse(Environment.GetEnvironmentVariable("STEAM_APP_ID"), out id))
            {
                id = 1000000;
            }
            return new AppId_t(id);
        }
    }

    public static class SteamApps
    {
        /// <summary>From the STEAM_LANGUAGE setting (default "english").</summary>
        public static string GetCurrentGameLanguage()
        {
            string language = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
            return string.IsNullOrEmpty(language) ? "english" : language;
        }
    }

    /// <summary>
    /// The achievement table lives in memory. The player sets it up with SetUpAchievements; results
    /// come back as callbacks that SteamManager delivers on its next Update.
    /// </summary>
    public static class SteamUserStats
    {
        private static readonly List<string> names = new List<string>();
        private static readonly HashSet<string> achieved = new HashSet<string>();
        private static readonly HashSet<string> stored = new HashSet<string>();

        /// <summary>Replaces the table with these names (none achieved) and drops undelivered callbacks.</summary>
        public static void SetUpAchievements(params string[] achievementNames)
        {
            names.Clear();
            names.AddRange(achievementNames);
            achieved.Clear();
            stored.Clear();
            SteamCallbacks.ClearQueue();
        }

        public static bool RequestCurrentStats()
        {
            SteamCallbacks.Post(SteamCallbacks.UserStatsReceived_t,
                new UserStatsReceived_t { m_nGameID = GameId(), m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool SetAchievement(string name)
        {
            if (!names.Contains(name))
            {
                return false;
            }
            achieved.Add(name);
            return true;
        }

        public static bool GetAchievement(string name, out bool achievedValue)
        {
            achievedValue = achieved.Contains(name);
            return names.Contains(name);
        }

        public static uint GetNumAchievements()
        {
            return (uint)names.Count;
        }

        public static bool StoreStats()
        {
            foreach (string name in names)
            {
                if (achieved.Contains(name) && stored.Add(name))
                {
                    Console.WriteLine("[steam] achievement unlocked: " + name);
                    SteamCallbacks.Post(SteamCallbacks.UserAchievementStored_t,
                        new UserAchievementStored_t { m_nGameID = GameId(), m_rgchAchievementName = name });
                }
            }
            SteamCallbacks.Post(SteamCallbacks.UserStatsStored_t,
                new UserStatsStored_t { m_nGameID = GameId(), m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool ResetAllStats(bool achievementsToo)
        {
            achieved.Clear();
            stored.Clear();
            return true;
        }

        private static ulong GameId()
        {
            return (ulong)new CGameID(SteamUtils.GetAppID());
        }
    }
}
