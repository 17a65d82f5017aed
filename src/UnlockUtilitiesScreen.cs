/*
 * Freezes game time while shown and offers a reward video through AdManager; cancelling is handed
 * to InGameUIManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockUtilitiesScreen : MonoBehaviour {

    public void Display()
    {
        Time.timeScale = 0f;
    }

    public void Cancel()
    {
        InGameUIManager.Instance.UtilityUnlockByVideoCancel();
    }

    public void PlayVideo()
    {
        AdManager.Instance.ShowRewardVideo(RewardVideoType.RVT_UnlockUtilities);
    }

}
