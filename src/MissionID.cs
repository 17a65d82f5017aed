/// <summary>
/// A mission kind enum whose only value, KillEnemy, is 0.
/// </summary>
public enum MissionID
{
    KillEnemy
}
