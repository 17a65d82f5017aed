/*
 * Tracks eight Google Play Games achievements and keeps their completion flags, retry flags and
 * gameplay counters in PlayerPrefs. Gameplay callbacks either unlock an achievement directly or
 * raise a counter through OnAchievementDataUpdate until it reaches its target. Every unlock goes
 * through UnlockAchievement, which reports progress through Unity's Social API. Failed reports
 * wait in an in-memory pending list, are written to PlayerPrefs on quit, and are retried by
 * SubmitPendingAchievementsFromPrefs. Awake must run before any unlock, because it builds the
 * lists that UnlockAchievement checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.Networking;

public class AchievementsManager : MonoBehaviour
{
    /// <summary>
    /// Every achievement ID, fixed in Awake; used to rebuild status and to scan for saved pending
    /// flags.
    /// </summary>
    List<string> AllAchievementsStringList;
    /// <summary>
    /// IDs not yet confirmed complete; UnlockAchievement ignores any ID missing here, so a
    /// completed achievement is not reported again.
    /// </summary>
    List<string> InCompleteAchievementsList;

    /// <summary>
    /// IDs whose report failed; held only in memory until SavePendingAchievements writes them as
    /// pending flags.
    /// </summary>
    List<string> PendingAchievementList = new List<string>();

    //Achievements as GPGS strings. CHANGE THESE TO YOUR OWN GPGS STRINGS
    const string achievement_run_500_m = "YOUR_ACHIEVEMENT_ID_RUN_500_M";
    const string achievement_reach_level_10 = "YOUR_ACHIEVEMENT_ID_REACH_LEVEL_10";
    const string achievement_use_headstart_10_times = "YOUR_ACHIEVEMENT_ID_USE_HEADSTART_10_TIMES";
    const string achievement_use_shield_20_times = "YOUR_ACHIEVEMENT_ID_USE_SHIELD_20_TIMES";
    const string achievement_revive_20_times = "YOUR_ACHIEVEMENT_ID_REVIVE_20_TIMES";
    const string achievement_7_day_regular = "YOUR_ACHIEVEMENT_ID_7_DAY_REGULAR";
    const string achievement_run_3000_m = "YOUR_ACHIEVEMENT_ID_RUN_3000_M";
    const string achievement_collector = "YOUR_ACHIEVEMENT_ID_COLLECTOR";

    //GAMEPLAY DATA RELATED TO ACHIEVEMENTS
    int NumShieldUse;
    int NumHeadStarts;
    int NumRevives;
    int NumCoinsCollected;

    static AchievementsManager _Instance = null;
    public static AchievementsManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                // Finds the scene instance on first access and caches it; stays null if the scene
                // has no AchievementsManager.
                _Instance = (AchievementsManager)FindObjectOfType(typeof(AchievementsManager));
            }
            return _Instance;
        }

    }

    void Awake()
    {
        //List all achievements as GPGS strings
        AllAchievementsStringList = new List<string>() { 
        achievement_run_500_m,achievement_reach_level_10,
        achievement_use_headstart_10_times,achievement_use_shield_20_times,
        achievement_revive_20_times, achievement_7_day_regular, 
        achievement_run_3000_m, achievement_collector
        };

        // The AchievementsCreated flag marks the first launch, when every achievement starts
        // incomplete with its completed flag set to 0; later launches rebuild the incomplete list
        // from those stored flags.
        if (PlayerPrefs.GetInt("AchievementsCreated", 0) == 0)
        {
            //SETUP PLAYER PREFS ONCE
            PlayerPrefs.SetInt("AchievementsCreated", 1);
            InCompleteAchievementsList = new List<string>(AllAchievementsStringList);
            foreach (var v in InCompleteAchievementsList)
            {
                PlayerPrefs.SetInt(v + "completed", 0);
            }
            PlayerPrefs.Save();
        }
        else
        {
            //LOAD ACHIEVEMENT STATUS
            InCompleteAchievementsList = new List<string>();
            LoadInCompleteAchievementStatus();
        }

        //LOAD GAMEPLAY DATA
        LoadAchievementGameData();
    }

    //SHOW ACHIEVEMENTS UI
    public bool ShowAchievement()
    {
        // Opens the achievements UI only when the Google Play services manager reports the user
        // online; otherwise logs and returns false.
        if (GooglePlayServicesManager.Instance.IsUserOnline)
        {
            Social.ShowAchievementsUI();
            return true;

        }
        Debug.Log("User not authenticated");
        return false;
    }

    //UNLOCK ACHIEVEMENT
    //QueueIfFail = true  means that if achievement needs to be unlocked 
    //and the unlock request fails, it will be queued to try again later on
    public void UnlockAchievement(string achStr, bool queueIfFail = true)
    {
        if (!InCompleteAchievementsList.Contains(achStr))
            return;
        // Reporting 100 percent completes the achievement; the callback runs once the platform
        // answers.
        Social.ReportProgress(achStr, 100, (bool success) =>
            {
                if (success)
                {
                    PendingAchievementList.Remove(achStr);
                    InCompleteAchievementsList.Remove(achStr);
                    // These values reach disk only at a later PlayerPrefs.Save, such as the one in
                    // OnApplicationQuit; setting pending to 0 keeps the next startup retry from
                    // resubmitting it.
                    PlayerPrefs.SetInt(achStr + "completed", 1);
                    PlayerPrefs.SetInt(achStr + "pending", 0);
                }
                else if (queueIfFail)
                {
                    // Queued for another try; with queueIfFail false, the failure is dropped.
                    AddPendingAchievement(achStr);
                }
            }
        );
    }

    //ADD ACHIEVEMENT SUBMISSION TO PENDING LIST
    public void AddPendingAchievement(string achStr)
    {
        if (!PendingAchievementList.Contains(achStr))
        {
            PendingAchievementList.Add(achStr);
        }
    }

    /// <summary>
    /// Retries each achievement whose pending flag was saved earlier; UnlockAchievement skips
    /// completed ones and queues a failed retry again.
    /// </summary>
    public void SubmitPendingAchievementsFromPrefs()
    {
        foreach (var s in AllAchievementsStringList)
        {
            bool pending = PlayerPrefs.GetInt(s + "pending", 0) == 1;
            if (pending)
            {
                UnlockAchievement(s);
            }
        }
    }

    void LoadInCompleteAchievementStatus()
    {
        InCompleteAchievementsList.Clear();
        foreach (var s in AllAchievementsStringList)
        {
            // Counts as incomplete unless the completed flag is exactly 1, so a missing key also
            // means incomplete.
            if (!IsAchievementUnlocked(s))
            {
                InCompleteAchievementsList.Add(s);
            }
        }
    }

    //Checks if already unlocked
    bool IsAchievementUnlocked(string achStr)
    {
        return PlayerPrefs.GetInt(achStr + "completed", 0) == 1;
    }

    bool IsAchievementPendingToSubmit(string achStr)
    {
        return PendingAchievementList.Contains(achStr);
    }

    //Saves pending achievements to PlayerPrefs
    public void SavePendingAchievements()
    {
        // Only sets pending to 1; a successful unlock sets it back to 0, and nothing is persisted
        // until PlayerPrefs.Save runs.
        foreach (var v in PendingAchievementList)
        {
            PlayerPrefs.SetInt(v + "pending", 1);
        }
    }

    void OnApplicationQuit()
    {
        SavePendingAchievements();
        SaveAcievementGameData();
        // Save runs last so the pending flags and counters set by the two calls above reach disk
        // together.
        PlayerPrefs.Save();
    }

    #region GAMEPLAY_ACHIEVEMENTS

    void LoadAchievementGameData()
    {
        NumShieldUse = PlayerPrefs.GetInt("num_shield_use", 0);
        NumHeadStarts = PlayerPrefs.GetInt("num_head_starts", 0);
        NumRevives = PlayerPrefs.GetInt("num_revives", 0);
        NumCoinsCollected = PlayerPrefs.GetInt("num_coins_collected", 0);

    }

    void SaveAcievementGameData()
    {
        PlayerPrefs.SetInt("num_shield_use", NumShieldUse);
        PlayerPrefs.SetInt("num_head_starts", NumHeadStarts);
        PlayerPrefs.SetInt("num_revives", NumRevives);
        PlayerPrefs.SetInt("num_coins_collected", NumCoinsCollected);

    }

    #endregion

    //CALLBACKS TO GAMEPLAY EVENTS

    #region GAMEPLAY_EVENTS

    public void OnRun500Meter()
    {
        UnlockAchievement(achievement_run_500_m);
    }

    public void OnRun3000Meter()
    {
        UnlockAchievement(achievement_run_3000_m);
    }

    public void OnMaxLevelUp()
    {
        UnlockAchievement(achievement_reach_level_10);
    }

    public void On7thDayDailyBonus()
    {
        UnlockAchievement(achievement_7_day_regular);
    }

    public void OnShieldUse()
    {
        OnAchievementDataUpdate(ref NumShieldUse, 20, achievement_use_shield_20_times);
    }

    public void OnHeadStart()
    {
        OnAchievementDataUpdate(ref NumHeadStarts, 10, achievement_use_headstart_10_times);
    }

    public void OnRevive()
    {
        OnAchievementDataUpdate(ref NumRevives, 20, achievement_revive_20_times);
    }

    public void OnCoinCollect(int nCoins)
    {
        OnAchievementDataUpdate(ref NumCoinsCollected, 10000, achievement_collector, nCoins);
    }

    //Called each time when a gameplay event that can increment an achievement occurs.
    //achData is usually an int counter for achievements that will reach the tarCount. 
    void OnAchievementDataUpdate(ref int achData, int tarCount, string achStr, int incr = 1)
    {
        // Counting stops once the achievement is complete or waiting for a retry, so the counter
        // stays at or above its target.
        if (IsAchievementUnlocked(achStr) || IsAchievementPendingToSubmit(achStr))
            return;
        achData += incr;
        // Example: NumShieldUse at 19 plus the default increment of 1 gives 20, which meets the
        // target of 20 and unlocks; coins at 9,950 plus 100 give 10,050, past 10000.
        if (achData >= tarCount)
        {
            UnlockAchievement(achStr);
        }

    }
    #endregion

}
