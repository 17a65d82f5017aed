/*
 * Signs the device in to PlayFab on Start, using a random GUID kept in PlayerPrefs as the custom
 * id and creating the account on first use. When login succeeds, it stores the PlayFab id, raises
 * the static logged-in flag and sends any display name left waiting under playfab_name_to_update.
 * A name update that succeeds is copied into GameDataManager and clears that key. Scores go to the
 * statistic that LeaderboardController names, and every error is only logged.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Logs the player in to PlayFab with a custom id kept in PlayerPrefs, and keeps the display name.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
    private static PlayFabManager _Instance = null;

    /// <summary>
    /// Static, so IsLoggedIn can be read without finding the instance; OnDestroy lowers it again.
    /// </summary>
    private static bool _IsLoggedIn = false;
    private string _PlayFabId;

    public static PlayFabManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (PlayFabManager)FindObjectOfType(typeof(PlayFabManager));
            }
            return _Instance;
        }
    }

    public static bool IsLoggedIn
    {
        get { return _IsLoggedIn; }
    }

    public string PlayFabId
    {
        get { return _PlayFabId; }
    }

    public string PlayerProfileName
    {
        get { return GameDataManager.Instance.PlayerProfileName; }
    }

    void Start()
    {
        string customId = PlayerPrefs.GetString("playfab_custom_id", string.Empty);
        // On the first run no key exists yet, so a new GUID is made and stored, and every later
        // run logs in with that same id.
        if (customId == string.Empty)
        {
            customId = Guid.NewGuid().ToString();
            PlayerPrefs.SetString("playfab_custom_id", customId);
        }
        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest { CustomId = customId, CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnPlayFabError);
    }

    void OnDestroy()
    {
        _IsLoggedIn = false;
    }

    /// <summary>
    /// A name entered while logged out is sent now.
    /// </summary>
    void OnLoginSuccess(LoginResult result)
    {
        _IsLoggedIn = true;
        _PlayFabId = result.PlayFabId;
        string pendingName = PlayerPrefs.GetString("playfab_name_to_update", string.Empty);
        if (pendingName != string.Empty)
        {
            UpdatePlayerName(pendingName);
        }
    }

    public void UpdatePlayerName(string name)
    {
        UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest { DisplayName = name };
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, result =>
        {
            GameDataManager.Instance.SetPlayerProfileName(result.DisplayName);
            // The key is deleted only on success, so a failed update is tried again after the next
            // login.
            PlayerPrefs.DeleteKey("playfab_name_to_update");
        }, OnPlayFabError);
    }

    /// <summary>
    /// A run's score goes to the leaderboard as the player's statistic.
    /// </summary>
    public void UpdatePlayerScore(int score)
    {
        StatisticUpdate update = new StatisticUpdate { StatisticName = LeaderboardController.Instance.StatisticName, Value = score };
        UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest { Statistics = new List<StatisticUpdate> { update } };
        // Success needs no action; failures go to OnPlayFabError.
        PlayFabClientAPI.UpdatePlayerStatistics(request, result => { }, OnPlayFabError);
    }

    void OnPlayFabError(PlayFabError error)
    {
        Debug.LogError("PlayFab: " + error.GenerateErrorReport());
    }
}
