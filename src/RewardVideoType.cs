/// <summary>
/// Chooses which reward AdManager.GiveReward grants once a video finishes.
/// </summary>
public enum RewardVideoType
{
    RVT_Revive,
    RVT_UnlockUtilities
}
