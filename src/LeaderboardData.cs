/// <summary>
/// One row of the leaderboard; Position is zero-based.
/// </summary>
public class LeaderboardData
{
    public string PlayFabId;
    public int Position;
    public string Name;
    public int Score;
}
