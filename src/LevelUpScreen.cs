/*
 * Shows the level-up reward from GameDataManager; accepting it tells GameDataManager to credit the
 * reward and then tells GameManager the screen is over.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpScreen : MonoBehaviour {

    public Text RewardText;

	public void Display()
	{
        int reward = GameDataManager.Instance.LevelUpReward();
        RewardText.text = "REWARD : " + reward;
    }

    public void AcceptReward()
    {
        // add reward to gold
        GameDataManager.Instance.NotifyLevelUpRewardAccepted();

        // notify game manager
        GameManager.Instance.NotifyLevelUpScreenOver();
    }
	
}
