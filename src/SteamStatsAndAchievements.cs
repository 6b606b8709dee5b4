/*
 * Mirrors the player's Steam achievements in a static table and unlocks them from saved game
 * progress. OnEnable fills the table once and registers three Steam callbacks. Update then
 * requests the current stats until the request is accepted. Once OnUserStatsReceived has confirmed
 * the stats and loaded each achievement's state, Update checks every locked achievement against
 * SaveLoadScript.Nodes.GameAchievementsLevel each frame. An unlock sets the local flag and sends
 * the achievement to Steam; the store callbacks only log, except a rejected store, which reloads
 * state from Steam.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;

public class SteamStatsAndAchievements : MonoBehaviour {
    /// <summary>
    /// Each member's name is passed to Steam as the achievement's API name through ToString, so
    /// renaming a member changes which Steam achievement it sets. ACH_n has the integer value n - 1
    /// but is tested against GameAchievementsLevel[n].
    /// </summary>
    public enum Achievement : int {
        ACH_1,
        ACH_2,
        ACH_3,
        ACH_4,
        ACH_5,
        ACH_6,
        ACH_7,
        ACH_8,
        ACH_9,
        ACH_10,
        ACH_11,
        ACH_12,
        ACH_13,
        ACH_14,
        ACH_15
    };

    /// <summary>
    /// Static, so it is shared by every instance and survives disabling and re-enabling. It stays
    /// empty, and IsAchievementCreated reports false, until an enabled instance has seen Steam
    /// initialized.
    /// </summary>
    private static readonly Dictionary<Achievement, Achievement_t> m_Achievements = new Dictionary<Achievement, Achievement_t>();
    /// <summary>
    /// Compared with each callback's game ID so that results for other games are ignored.
    /// </summary>
    private CGameID m_GameID;

    /// <summary>
    /// Stays false until RequestCurrentStats returns true, so Update retries every frame; OnEnable
    /// resets it so each enable asks again.
    /// </summary>
    private bool m_bRequestedStats;
    /// <summary>
    /// Set only by a successful OnUserStatsReceived; until then Update neither evaluates nor
    /// unlocks, so local flags are never acted on before Steam's state is loaded.
    /// </summary>
    private bool m_bStatsValid;

    /// <summary>
    /// Kept in fields so the callback objects stay referenced after OnEnable returns; each enable
    /// replaces them with new registrations.
    /// </summary>
    private Callback<UserStatsReceived_t> m_UserStatsReceived;
    private Callback<UserStatsStored_t> m_UserStatsStored;
    private Callback<UserAchievementStored_t> m_UserAchievementStored;

    /// <summary>
    /// Local copy of one achievement: the ID never changes, while name, description and achieved
    /// state are overwritten from Steam when stats arrive.
    /// </summary>
    private class Achievement_t {
        public readonly Achievement m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public bool m_bAchieved;

        /// <summary>
        /// Creates an Achievement. You must also mirror the data provided here in https://partner.steamgames.com/apps/achievements/yourappid
        /// </summary>
        /// <param name="achievementID">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
        /// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
        /// <param name="desc">The "Description" that will be shown to players in game and on the Steam Community.</param>
        public Achievement_t(Achievement achievementID, string name, string desc) {
            m_eAchievementID = achievementID;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
        }
    }

    public static bool IsAchievementCreated(Achievement achievement) { return m_Achievements.ContainsKey(achievement); }
    /// <summary>
    /// Indexes the table directly, so calling this before the table is filled throws
    /// KeyNotFoundException; IsAchievementCreated can be checked first.
    /// </summary>
    public static bool IsAchievementAchieved(Achievement achievement) { return m_Achievements[achievement].m_bAchieved; }

    /// <summary>
    /// Returns before touching the table or callbacks when Steam is not initialized, so a later
    /// enable with Steam running still sets everything up.
    /// </summary>
    private void OnEnable() {
        if (!SteamManager.Initialized)
            return;

        // Filled only when empty, because the table is static and adding the same key again would
        // throw. Name and description start as the ID text until OnUserStatsReceived loads Steam's
        // display strings.
        if (m_Achievements.Count < 1) {
            m_Achievements.Add(Achievement.ACH_1, new Achievement_t(Achievement.ACH_1, "ACH_1", "ACH_1"));
            m_Achievements.Add(Achievement.ACH_2, new Achievement_t(Achievement.ACH_2, "ACH_2", "ACH_2"));
            m_Achievements.Add(Achievement.ACH_3, new Achievement_t(Achievement.ACH_3, "ACH_3", "ACH_3"));
            m_Achievements.Add(Achievement.ACH_4, new Achievement_t(Achievement.ACH_4, "ACH_4", "ACH_4"));
            m_Achievements.Add(Achievement.ACH_5, new Achievement_t(Achievement.ACH_5, "ACH_5", "ACH_5"));
            m_Achievements.Add(Achievement.ACH_6, new Achievement_t(Achievement.ACH_6, "ACH_6", "ACH_6"));
            m_Achievements.Add(Achievement.ACH_7, new Achievement_t(Achievement.ACH_7, "ACH_7", "ACH_7"));
            m_Achievements.Add(Achievement.ACH_8, new Achievement_t(Achievement.ACH_8, "ACH_8", "ACH_8"));
            m_Achievements.Add(Achievement.ACH_9, new Achievement_t(Achievement.ACH_9, "ACH_9", "ACH_9"));
            m_Achievements.Add(Achievement.ACH_10, new Achievement_t(Achievement.ACH_10, "ACH_10", "ACH_10"));
            m_Achievements.Add(Achievement.ACH_11, new Achievement_t(Achievement.ACH_11, "ACH_11", "ACH_11"));
            m_Achievements.Add(Achievement.ACH_12, new Achievement_t(Achievement.ACH_12, "ACH_12", "ACH_12"));
            m_Achievements.Add(Achievement.ACH_13, new Achievement_t(Achievement.ACH_13, "ACH_13", "ACH_13"));
            m_Achievements.Add(Achievement.ACH_14, new Achievement_t(Achievement.ACH_14, "ACH_14", "ACH_14"));
            m_Achievements.Add(Achievement.ACH_15, new Achievement_t(Achievement.ACH_15, "ACH_15", "ACH_15"));
        }
        // Achievement Steam ID do not have whitespace and should use only Latin alphabet with underscores (achievements_id).

        m_GameID = new CGameID(SteamUtils.GetAppID());

        // Registered before Update makes its stats request, so the reply to that request has a
        // handler waiting.
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

        // Resetting both flags makes Update request stats again and hold off unlocking until a
        // fresh reply marks them valid.
        m_bRequestedStats = false;
        m_bStatsValid = false;
    }

    /// <summary>
    /// Works in two phases each frame: it keeps asking for stats until a request is accepted. Then,
    /// once stats are valid and a save is loaded, it tests each locked achievement.
    /// </summary>
    private void Update() {
        if (!SteamManager.Initialized)
            return;

        if (!m_bRequestedStats) {
            // Is Steam Loaded? if no, Can't get stats, done
            if (!SteamManager.Initialized) {
                m_bRequestedStats = true;
                return;
            }

            // If yes, request our stats
            bool bSuccess = SteamUserStats.RequestCurrentStats();

            // This function should only return false if we weren't logged in, and we already checked that.
            // But handle it being false again anyway, just ask again later.
            m_bRequestedStats = bSuccess;
        }

        // Waits until Steam's achieved flags are loaded, so an achievement already unlocked on
        // Steam is not sent again.
        if (!m_bStatsValid)
            return;
        if (SaveLoadScript.Nodes == null)
            return;

        // Evaluate achievements
        foreach (Achievement_t achievement in m_Achievements.Values) {
            // Unlocked entries are skipped, so each achievement is sent at most once until its
            // state is reloaded from Steam.
            if (achievement.m_bAchieved) continue;
            switch (achievement.m_eAchievementID) {
                case Achievement.ACH_1:
                    // An achievement unlocks when its level is above 2: a value of 3 at index 1
                    // unlocks ACH_1, while 2 does not. Indexes 1 to 15 are read, so
                    // GameAchievementsLevel needs at least 16 entries, and index 0 is never read.
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[1] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_2:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[2] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_3:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[3] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_4:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[4] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_5:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[5] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_6:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[6] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_7:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[7] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_8:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[8] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_9:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[9] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_10:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[10] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_11:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[11] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_12:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[12] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_13:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[13] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_14:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[14] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
                case Achievement.ACH_15:
                    if (SaveLoadScript.Nodes.GameAchievementsLevel[15] > 2) {
                        UnlockAchievement(achievement);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Sets the local flag before calling Steam, so the next Update skips this achievement while
    /// the store is still pending. The enum member's name is sent as the API name, and the outcome
    /// of StoreStats arrives in OnUserStatsStored and OnAchievementStored.
    /// </summary>
    private static void UnlockAchievement(Achievement_t achievement) {
        achievement.m_bAchieved = true;

        // mark it down
        SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

        // Store stats end of frame
        SteamUserStats.StoreStats();
    }

    //-----------------------------------------------------------------------------
    // Purpose: We have stats data from Steam. It is authoritative, so update
    //			our data with those results now.
    //-----------------------------------------------------------------------------
    private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
        if (!SteamManager.Initialized)
            return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID) {
            // Only an OK result marks stats valid. A failed request leaves m_bStatsValid false and
            // m_bRequestedStats true, so Update asks no more until the component is re-enabled.
            if (EResult.k_EResultOK == pCallback.m_eResult) {
                Debug.Log("Received stats and achievements from Steam\n");

                m_bStatsValid = true;

                // load achievements
                foreach (Achievement_t ach in m_Achievements.Values) {
                    // Writes Steam's achieved state straight into the local flag, replacing any
                    // unlock made locally before this reply. The display name and description are
                    // fetched only when that lookup succeeds.
                    bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
                    if (ret) {
                        ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
                        ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
                    } else {
                        // On a failed lookup the old name and description are kept and the failure
                        // is only logged; Update still evaluates the achievement.
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }
            } else {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: Our stats data was stored!
    //-----------------------------------------------------------------------------
    private void OnUserStatsStored(UserStatsStored_t pCallback) {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID) {
            // OK is only logged, InvalidParam triggers a reload of achievement state from Steam,
            // and any other result is logged with nothing retried.
            if (EResult.k_EResultOK == pCallback.m_eResult) {
                Debug.Log("StoreStats - success");
            } else if (EResult.k_EResultInvalidParam == pCallback.m_eResult) {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                // The built reply carries OK and this game's ID so that it passes both checks in
                // OnUserStatsReceived, which then reloads every achieved flag from Steam's
                // reverted values.
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            } else {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: An achievement was stored
    //-----------------------------------------------------------------------------
    private void OnAchievementStored(UserAchievementStored_t pCallback) {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID) {
            // A maximum progress of 0 is logged as a full unlock; any other value is logged as
            // progress, with the current and maximum values.
            if (0 == pCallback.m_nMaxProgress) {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            } else {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
}
