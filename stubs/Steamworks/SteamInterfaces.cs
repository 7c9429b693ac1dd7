// Stand-in for the Steamworks.NET wrapper (Steam store and sign-in service): SteamUser, SteamFriends,
// SteamUtils, SteamApps and SteamUserStats as plain in-memory answers. Every ownership, licence, subscription
// and purchase query answers "not owned"; only a test's own call to SteamStandIn.Grant*/SetSubscribed may
// change that.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>Settings of the stand-in session and the test hooks for ownership.</summary>
    public static class SteamStandIn
    {
        /// <summary>The app id the session runs as (Steamworks' example app id unless set).</summary>
        public static AppId_t AppId = new AppId_t(480);
        public static string PersonaName = "Player";
        public static CSteamID SteamId = new CSteamID(76561197960265728UL);
        public static string IPCountry = "";
        public static int AppBuildId = 0;
        /// <summary>Beta branch name; null or empty means no beta branch.</summary>
        public static string BetaName = null;

        internal static readonly HashSet<uint> ownedApps = new HashSet<uint>();
        internal static readonly Dictionary<uint, uint> purchaseTimes = new Dictionary<uint, uint>();
        internal static readonly List<DepotId_t> installedDepots = new List<DepotId_t>();
        internal static bool subscribed;
        internal static readonly DateTime started = DateTime.UtcNow;

        /// <summary>Test hook: mark an app or DLC as owned and installed, bought at the given Unix time.</summary>
        public static void GrantApp(AppId_t app, uint purchaseUnixTime)
        {
            ownedApps.Add(app.m_AppId);
            purchaseTimes[app.m_AppId] = purchaseUnixTime;
        }

        /// <summary>Test hook: the user's subscription to the running app.</summary>
        public static void SetSubscribed(bool value) { subscribed = value; }

        /// <summary>Test hook: a depot reported by GetInstalledDepots.</summary>
        public static void AddInstalledDepot(DepotId_t depot) { installedDepots.Add(depot); }

        /// <summary>Test hook: back to nothing owned, no stats, no achievements.</summary>
        public static void ResetOwnershipAndStats()
        {
            ownedApps.Clear();
            purchaseTimes.Clear();
            installedDepots.Clear();
            subscribed = false;
            SteamUserStats.Clear();
        }

        internal static bool Owns(AppId_t app) { return SteamAPI.IsInitialized && ownedApps.Contains(app.m_AppId); }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return SteamStandIn.SteamId; }

        public static EUserHasLicenseForAppResult UserHasLicenseForApp(CSteamID user, AppId_t app)
        {
            return user == SteamStandIn.SteamId && SteamStandIn.Owns(app)
                ? EUserHasLicenseForAppResult.k_EUserHasLicenseResultHasLicense
                : EUserHasLicenseForAppResult.k_EUserHasLicenseResultDoesNotHaveLicense;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return SteamStandIn.PersonaName; }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return SteamStandIn.AppId; }

        public static string GetIPCountry() { return SteamStandIn.IPCountry; }

        public static uint GetSecondsSinceAppActive() { return (uint)(DateTime.UtcNow - SteamStandIn.started).TotalSeconds; }
    }

    public static class SteamApps
    {
        public static bool BIsAppInstalled(AppId_t app) { return SteamStandIn.Owns(app); }

        public static bool BIsDlcInstalled(AppId_t app) { return SteamStandIn.Owns(app); }

        public static bool BIsSubscribed() { return SteamAPI.IsInitialized && SteamStandIn.subscribed; }

        public static bool BIsSubscribedApp(AppId_t app) { return SteamStandIn.Owns(app); }

        public static int GetAppBuildId() { return SteamStandIn.AppBuildId; }

        /// <summary>0 when the app was never bought.</summary>
        public static uint GetEarliestPurchaseUnixTime(AppId_t app)
        {
            uint t;
            return SteamStandIn.Owns(app) && SteamStandIn.purchaseTimes.TryGetValue(app.m_AppId, out t) ? t : 0u;
        }

        public static bool GetCurrentBetaName(out string name, int maxLength)
        {
            name = SteamStandIn.BetaName ?? "";
            if (name.Length > maxLength) name = name.Substring(0, maxLength);
            return SteamAPI.IsInitialized && name.Length > 0;
        }

        /// <summary>Fills depots with the installed depots of an owned app; returns how many.</summary>
        public static uint GetInstalledDepots(AppId_t app, DepotId_t[] depots, uint maxDepots)
        {
            if (!SteamStandIn.Owns(app) || depots == null) return 0;
            uint n = 0;
            foreach (var d in SteamStandIn.installedDepots)
            {
                if (n >= maxDepots || n >= depots.Length) break;
                depots[n++] = d;
            }
            return n;
        }
    }

    /// <summary>Stats and achievements of the user, kept in memory; results arrive via SteamAPI.RunCallbacks.</summary>
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> floatStats = new Dictionary<string, float>();
        private static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        private static readonly HashSet<string> unlockedSinceStore = new HashSet<string>();

        internal static void Clear()
        {
            intStats.Clear();
            floatStats.Clear();
            achievements.Clear();
            unlockedSinceStore.Clear();
        }

        private static ulong GameId { get { return (ulong)new CGameID(SteamStandIn.AppId); } }

        /// <summary>Queues UserStatsReceived_t (OK) for the next RunCallbacks; false when Steam is not started.</summary>
        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.IsInitialized) return false;
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamStandIn.SteamId });
            return true;
        }

        /// <summary>Queues UserAchievementStored_t for each new unlock, then UserStatsStored_t (OK).</summary>
        public static bool StoreStats()
        {
            if (!SteamAPI.IsInitialized) return false;
            foreach (string name in unlockedSinceStore)
                SteamAPI.Post(new UserAchievementStored_t { m_nGameID = GameId, m_rgchAchievementName = name });
            unlockedSinceStore.Clear();
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetStat(string name, out int value)
        {
            value = 0;
            if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(name)) return false;
            intStats.TryGetValue(name, out value);
            return true;
        }

        public static bool GetStat(string name, out float value)
        {
            value = 0f;
            if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(name)) return false;
            floatStats.TryGetValue(name, out value);
            return true;
        }

        public static bool SetStat(string name, int value)
        {
            if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(name)) return false;
            intStats[name] = value;
            return true;
        }

        public static bool SetStat(string name, float value)
        {
            if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(name)) return false;
            floatStats[name] = value;
            return true;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = false;
            if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(name)) return false;
            achievements.TryGetValue(name, out achieved);
            return true;
        }

        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(name)) return false;
            bool had;
            if (!achievements.TryGetValue(name, out had) || !had) unlockedSinceStore.Add(name);
            achievements[name] = true;
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(name)) return false;
            achievements[name] = false;
            unlockedSinceStore.Remove(name);
            return true;
        }

        /// <summary>"name" answers the achievement's api name (no partner-site texts here); others are empty.</summary>
        public static string GetAchievementDisplayAttribute(string name, string key)
        {
            if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(name)) return "";
            return key == "name" ? name : "";
        }

        /// <summary>Zeroes every stat, and the achievements too when asked.</summary>
        public static bool ResetAllStats(bool achievementsToo)
        {
            if (!SteamAPI.IsInitialized) return false;
            intStats.Clear();
            floatStats.Clear();
            if (achievementsToo)
            {
                achievements.Clear();
                unlockedSinceStore.Clear();
            }
            return true;
        }
    }
}
