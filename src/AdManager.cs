/*
 * Plays a rewarded video on the Unity Ads placement named in RewardedPlacementId. Only when the
 * result is Finished does it grant the reward the caller picked by RewardVideoType. A revive
 * reloads the hero's current level. An unlock sets the pick-up flags through PickUpManager, then
 * closes the unlock screen and sets time back to full speed through InGameUIManager.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows rewarded videos; a video watched to the end gives its reward.
/// </summary>
public class AdManager : MonoBehaviour
{
    private static AdManager _Instance = null;

    public string RewardedPlacementId = "rewardedVideo";

    public static AdManager Instance
    {
        get
        {
            // Searched for in the scene on first use and then cached; while none exists, each read
            // searches again and gives null.
            if (_Instance == null)
            {
                _Instance = (AdManager)FindObjectOfType(typeof(AdManager));
            }
            return _Instance;
        }
    }

    public bool IsRewardVideoAvailable()
    {
        return Advertisement.IsReady(RewardedPlacementId);
    }

    public void ShowRewardVideo(RewardVideoType type)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) =>
        {
            // Skipped and Failed results grant nothing, and the lambda keeps the type the video
            // was asked for.
            if (result == ShowResult.Finished)
            {
                GiveReward(type);
            }
        };
        Advertisement.Show(RewardedPlacementId, options);
    }

    void GiveReward(RewardVideoType type)
    {
        switch (type)
        {
            case RewardVideoType.RVT_Revive:
                SceneController.Instance.ReloadLevel(GameManager.Instance.HeroScript.HeroLevelId);
                break;
            case RewardVideoType.RVT_UnlockUtilities:
                PickUpManager.Instance.UnlockGenericPickUps();
                PickUpManager.Instance.UnlockFlyPickUp();
                PickUpManager.Instance.UnlockShieldPickUp();
                InGameUIManager.Instance.UtilityUnlockByVideoCancel();
                break;
        }
    }
}
