// Stand-in for the PlayFab client SDK and the game's title on PlayFab's server. Not the real service:
// the title lives in memory (PlayFabTitle), and results arrive on the next frame, as a web call's would.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            // Only the message comes back here; the SDK's GenerateErrorReport also names the API
            // endpoint and appends the error details.
            return ErrorMessage;
        }
    }

    /// <summary>
    /// Stand-in only: the title's players and their statistics. A caller that wants other players on
    /// the leaderboard seeds them here.
    /// </summary>
    public static class PlayFabTitle
    {
        public class Player
        {
            public string PlayFabId;
            public string DisplayName;
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        public static List<Player> Players = new List<Player>();
        public static Dictionary<string, string> CustomIds = new Dictionary<string, string>();
        public static string LoggedInPlayFabId;

        public static Player AddPlayer(string displayName)
        {
            Player p = new Player { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpper(), DisplayName = displayName };
            Players.Add(p);
            return p;
        }

        public static Player Find(string playFabId)
        {
            return Players.Find(p => p.PlayFabId == playFabId);
        }

        /// <summary>
        /// Forgets every player and logs the client out.
        /// </summary>
        public static void Clear()
        {
            Players.Clear();
            CustomIds.Clear();
            LoggedInPlayFabId = null;
            PlayFabHttp.Queue.Clear();
        }

        public static List<PlayerLeaderboardEntry> Ranking(string statisticName)
        {
            List<Player> sorted = new List<Player>(Players);
            sorted.Sort((a, b) => Score(b, statisticName).CompareTo(Score(a, statisticName)));
            List<PlayerLeaderboardEntry> entries = new List<PlayerLeaderboardEntry>();
            for (int i = 0; i < sorted.Count; i++)
                entries.Add(new PlayerLeaderboardEntry { PlayFabId = sorted[i].PlayFabId, DisplayName = sorted[i].DisplayName, StatValue = Score(sorted[i], statisticName), Position = i });
            return entries;
        }

        static int Score(Player p, string statisticName)
        {
            int value;
            p.Statistics.TryGetValue(statisticName, out value);
            return value;
        }
    }

    /// <summary>
    /// Delivers the results of the calls one frame later, as the SDK's own web pump does.
    /// </summary>
    public class PlayFabHttp : MonoBehaviour
    {
        public static List<Action> Queue = new List<Action>();
        static PlayFabHttp _Instance;

        public static void Send(Action callback)
        {
            if (_Instance == null)
                _Instance = new GameObject("_PlayFabHttp").AddComponent<PlayFabHttp>();
            Queue.Add(callback);
        }

        void Update()
        {
            List<Action> calls = new List<Action>(Queue);
            Queue.Clear();
            foreach (Action call in calls)
                call();
        }
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return PlayFabTitle.LoggedInPlayFabId != null;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string playFabId;
            // No title id is needed here; the SDK throws when PlayFabSettings has no TitleId.
            bool isNew = !PlayFabTitle.CustomIds.TryGetValue(request.CustomId ?? string.Empty, out playFabId);
            if (isNew && request.CreateAccount != true)
            {
                Fail(errorCallback, "User not found");
                return;
            }
            if (isNew)
            {
                playFabId = PlayFabTitle.AddPlayer(null).PlayFabId;
                PlayFabTitle.CustomIds[request.CustomId] = playFabId;
            }
            PlayFabHttp.Send(() =>
            {
                PlayFabTitle.LoggedInPlayFabId = playFabId;
                resultCallback(new LoginResult { PlayFabId = playFabId, NewlyCreated = isNew });
            });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // Here, as in the other calls, a call made before login reports through errorCallback
            // on the next frame; the Unity SDK throws a PlayFabException instead.
            if (!IsClientLoggedIn())
            {
                Fail(errorCallback, "Must be logged in to call this method");
                return;
            }
            if (request.DisplayName == null || request.DisplayName.Length < 3 || request.DisplayName.Length > 25)
            {
                Fail(errorCallback, "Invalid input parameters");
                return;
            }
            // No check is made that another player already holds the name, whereas PlayFab refuses
            // a display name already taken in the title.
            PlayFabTitle.Find(PlayFabTitle.LoggedInPlayFabId).DisplayName = request.DisplayName;
            PlayFabHttp.Send(() => resultCallback(new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName }));
        }

        /// <summary>
        /// Each statistic is a leaderboard that keeps the player's highest value.
        /// </summary>
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!IsClientLoggedIn())
            {
                Fail(errorCallback, "Must be logged in to call this method");
                return;
            }
            Dictionary<string, int> statistics = PlayFabTitle.Find(PlayFabTitle.LoggedInPlayFabId).Statistics;
            foreach (StatisticUpdate update in request.Statistics)
            {
                int best;
                if (!statistics.TryGetValue(update.StatisticName, out best) || update.Value > best)
                    statistics[update.StatisticName] = update.Value;
            }
            PlayFabHttp.Send(() => resultCallback(new UpdatePlayerStatisticsResult()));
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!IsClientLoggedIn())
            {
                Fail(errorCallback, "Must be logged in to call this method");
                return;
            }
            List<PlayerLeaderboardEntry> all = PlayFabTitle.Ranking(request.StatisticName);
            int start = Mathf.Min(request.StartPosition, all.Count);
            int count = Mathf.Min(request.MaxResultsCount ?? 10, all.Count - start);
            List<PlayerLeaderboardEntry> page = all.GetRange(start, count);
            PlayFabHttp.Send(() => resultCallback(new GetLeaderboardResult { Leaderboard = page }));
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!IsClientLoggedIn())
            {
                Fail(errorCallback, "Must be logged in to call this method");
                return;
            }
            List<PlayerLeaderboardEntry> all = PlayFabTitle.Ranking(request.StatisticName);
            int count = Mathf.Min(request.MaxResultsCount ?? 10, all.Count);
            int playerPos = all.FindIndex(e => e.PlayFabId == PlayFabTitle.LoggedInPlayFabId);
            // The player sits in the middle of the page where the board allows it.
            int start = Mathf.Clamp(playerPos - (count - 1) / 2, 0, all.Count - count);
            List<PlayerLeaderboardEntry> page = all.GetRange(start, count);
            PlayFabHttp.Send(() => resultCallback(new GetLeaderboardAroundPlayerResult { Leaderboard = page }));
        }

        static void Fail(Action<PlayFabError> errorCallback, string message)
        {
            PlayFabHttp.Send(() => errorCallback(new PlayFabError { ErrorMessage = message }));
        }
    }
}
