// Stand-in for the Steam client API (Steamworks, as the Steamworks.NET binding shapes it), for
// SteamStatsAndAchievements and the game's SteamManager. SteamClientStandIn is the host API (not Steam's):
// it plays the Steam client with a logged-in user and holds the app's achievements in memory.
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
        public AppId_t(uint value) { m_AppId = value; }
    }

    public struct CGameID
    {
        ulong m_GameID;

        // An app's game id is its app id.
        public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }

        public static explicit operator ulong(CGameID that) => that.m_GameID;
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
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate _func;

        Callback(DispatchDelegate func) { _func = func; }

        // Registers func for every T that SteamAPI.RunCallbacks dispatches.
        public static Callback<T> Create(DispatchDelegate func)
        {
            var cb = new Callback<T>(func);
            SteamClientStandIn.Register(typeof(T), param => cb._func((T)param));
            return cb;
        }
    }

    public static class SteamAPI
    {
        // False unless SteamClientStandIn.Start said a client is running.
        public static bool Init()
        {
            SteamClientStandIn.s_initialized = SteamClientStandIn.s_running;
            return SteamClientStandIn.s_initialized;
        }

        // Delivers the queued callbacks to the registered Callback<T>s.
        public static void RunCallbacks() => SteamClientStandIn.Dispatch();
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t(SteamClientStandIn.s_appId);
    }

    public static class SteamUserStats
    {
        // Queues UserStatsReceived_t (OK) for this app; false when the API is not initialized.
        public static bool RequestCurrentStats()
        {
            if (!SteamClientStandIn.s_initialized) return false;
            SteamClientStandIn.s_queue.Add(new UserStatsReceived_t
            {
                m_nGameID = SteamClientStandIn.s_appId,
                m_eResult = EResult.k_EResultOK,
            });
            return true;
        }

        // The user's state including changes not stored yet; false for unknown names.
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!SteamClientStandIn.s_initialized || pchName == null || !SteamClientStandIn.s_unlocked.ContainsKey(pchName)) return false;
            pbAchieved = SteamClientStandIn.s_unlocked[pchName] || SteamClientStandIn.s_pending.Contains(pchName);
            return true;
        }

        // "name" is the API name, "desc" a description made from it; "" otherwise.
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            if (!SteamClientStandIn.s_initialized || pchName == null || !SteamClientStandIn.s_unlocked.ContainsKey(pchName)) return "";
            switch (pchKey)
            {
                case "name": return pchName;
                case "desc": return "Description of " + pchName;
                default: return "";
            }
        }

        // Pending until StoreStats; false for unknown names.
        public static bool SetAchievement(string pchName)
        {
            if (!SteamClientStandIn.s_initialized || pchName == null || !SteamClientStandIn.s_unlocked.ContainsKey(pchName)) return false;
            if (!SteamClientStandIn.s_unlocked[pchName]) SteamClientStandIn.s_pending.Add(pchName);
            return true;
        }

        // Commits the pending achievements: queues UserStatsStored_t (OK) and one UserAchievementStored_t
        // per new unlock. With RefuseNextStore set it reverts them and queues k_EResultInvalidParam.
        public static bool StoreStats()
        {
            if (!SteamClientStandIn.s_initialized) return false;
            var appId = SteamClientStandIn.s_appId;
            if (SteamClientStandIn.RefuseNextStore)
            {
                SteamClientStandIn.RefuseNextStore = false;
                SteamClientStandIn.s_pending.Clear();
                SteamClientStandIn.s_queue.Add(new UserStatsStored_t { m_nGameID = appId, m_eResult = EResult.k_EResultInvalidParam });
                return true;
            }
            var unlocked = new List<string>(SteamClientStandIn.s_pending);
            SteamClientStandIn.s_pending.Clear();
            foreach (var name in unlocked) SteamClientStandIn.s_unlocked[name] = true;
            SteamClientStandIn.s_queue.Add(new UserStatsStored_t { m_nGameID = appId, m_eResult = EResult.k_EResultOK });
            foreach (var name in unlocked)
                SteamClientStandIn.s_queue.Add(new UserAchievementStored_t
                {
                    m_nGameID = appId,
                    m_rgchAchievementName = name,
                    m_nCurProgress = 0,
                    m_nMaxProgress = 0,
                });
            return true;
        }
    }

    // Host API (not Steam's).
    public static class SteamClientStandIn
    {
        internal static bool s_running;
        internal static bool s_initialized;
        internal static uint s_appId;
        internal static readonly Dictionary<string, bool> s_unlocked = new Dictionary<string, bool>();
        internal static readonly List<string> s_pending = new List<string>();
        internal static readonly List<object> s_queue = new List<object>();
        static readonly List<(Type type, Action<object> call)> s_callbacks = new List<(Type, Action<object>)>();

        // A Steam client is running with a logged-in user; the app has these achievements, all locked.
        public static void Start(uint appId, params string[] achievementApiNames)
        {
            Stop();
            s_running = true;
            s_appId = appId;
            foreach (var name in achievementApiNames) s_unlocked[name] = false;
        }

        // No client any more: forgets the achievements, queued and registered callbacks.
        public static void Stop()
        {
            s_running = false;
            s_initialized = false;
            s_appId = 0;
            s_unlocked.Clear();
            s_pending.Clear();
            s_queue.Clear();
            s_callbacks.Clear();
            RefuseNextStore = false;
        }

        // The next StoreStats fails with k_EResultInvalidParam and reverts the pending changes.
        public static bool RefuseNextStore { get; set; }

        // Whether the achievement is stored as unlocked.
        public static bool IsUnlocked(string achievementApiName)
            => s_unlocked.TryGetValue(achievementApiName, out var unlocked) && unlocked;

        internal static void Register(Type type, Action<object> call) => s_callbacks.Add((type, call));

        internal static void Dispatch()
        {
            if (!s_initialized) return;
            var queued = s_queue.ToArray();
            s_queue.Clear();
            foreach (var item in queued)
                foreach (var (type, call) in s_callbacks.ToArray())
                    if (type == item.GetType()) call(item);
        }
    }
}
