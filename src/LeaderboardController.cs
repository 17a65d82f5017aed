using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Asks PlayFab for the leaderboard and fills the LeaderboardScreen with it.
/// </summary>
public class LeaderboardController : MonoBehaviour
{
    private static LeaderboardController _Instance = null;

    public string StatisticName = "Score";
    public int MaxResultsCount = 10;

    private int _PlayerRank = -1;
    private int _PlayerScore = 0;

    public static LeaderboardController Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (LeaderboardController)FindObjectOfType(typeof(LeaderboardController));
            }
            return _Instance;
        }
    }

    /// <summary>
    /// The player's zero-based position, -1 while unknown.
    /// </summary>
    public int PlayerRank
    {
        get { return _PlayerRank; }
    }

    public int PlayerScore
    {
        get { return _PlayerScore; }
    }

    /// <summary>
    /// The player's own entry is read first, then the top list or the list around the player.
    /// </summary>
    public void TryGetLeaderBoard(bool aroundPlayer)
    {
        GetLeaderboardAroundPlayerRequest playerRequest = new GetLeaderboardAroundPlayerRequest { StatisticName = StatisticName, MaxResultsCount = 1 };
        PlayFabClientAPI.GetLeaderboardAroundPlayer(playerRequest, result =>
        {
            _PlayerRank = result.Leaderboard[0].Position;
            _PlayerScore = result.Leaderboard[0].StatValue;

            if (aroundPlayer)
            {
                // As many entries as the screen has rows, so that the player's own is among them.
                GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest { StatisticName = StatisticName, MaxResultsCount = Screen.EntriesList.Count };
                PlayFabClientAPI.GetLeaderboardAroundPlayer(request, r => ShowEntries(r.Leaderboard), ShowError);
            }
            else
            {
                GetLeaderboardRequest request = new GetLeaderboardRequest { StatisticName = StatisticName, StartPosition = 0, MaxResultsCount = MaxResultsCount };
                PlayFabClientAPI.GetLeaderboard(request, r => ShowEntries(r.Leaderboard), ShowError);
            }
        }, ShowError);
    }

    LeaderboardScreen Screen
    {
        get { return InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.Leaderboard).GetComponent<LeaderboardScreen>(); }
    }

    void ShowEntries(List<PlayerLeaderboardEntry> entries)
    {
        List<LeaderboardData> dataList = new List<LeaderboardData>();
        foreach (PlayerLeaderboardEntry e in entries)
        {
            dataList.Add(new LeaderboardData { PlayFabId = e.PlayFabId, Position = e.Position, Name = e.DisplayName, Score = e.StatValue });
        }
        Screen.UpdateData(dataList);
    }

    void ShowError(PlayFabError error)
    {
        Screen.ShowErrorMessage(error.ErrorMessage);
    }
}
