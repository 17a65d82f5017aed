/*
 * Offers revive options: a coin button when GameDataManager says the player has enough coins, and
 * a video button when AdManager has a reward video ready. Reviving by coins charges through
 * GameDataManager and reloads the hero's level. Reviving by video hands off to AdManager, and
 * cancelling notifies GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviveScreen : MonoBehaviour {

    public GameObject CoinButtonObj;
    public GameObject VideoButtonObj;
    public Text CoinToReviveText;

    public void Display()
    {
        CoinButtonObj.SetActive(GameDataManager.Instance.EnoughCoinsToRevive);
        VideoButtonObj.SetActive(AdManager.Instance.IsRewardVideoAvailable());

        // With both buttons shown they sit at x = -140 and 140; a lone button is centred at x = 0,
        // each keeping its y.
        if(CoinButtonObj.activeSelf && VideoButtonObj.activeSelf)
        {
            CoinButtonObj.transform.localPosition = new Vector2(-140f, CoinButtonObj.transform.localPosition.y);
            VideoButtonObj.transform.localPosition = new Vector2(140f, VideoButtonObj.transform.localPosition.y);
            
            CoinToReviveText.text = "Use " + GameDataManager.Instance.CoinsToRevive;
        }
        else if(CoinButtonObj.activeSelf)
        {
            CoinButtonObj.transform.localPosition = new Vector2(0f, CoinButtonObj.transform.localPosition.y);
            
            CoinToReviveText.text = "Use " + GameDataManager.Instance.CoinsToRevive;
        }
        else if(VideoButtonObj.activeSelf)
        {
            // With neither available, both stay hidden and keep their previous positions.
            VideoButtonObj.transform.localPosition = new Vector2(0f, VideoButtonObj.transform.localPosition.y);
        }
    }

    public void ReviveByCoins()
    {
        GameDataManager.Instance.HandleGameReviveByCoins();
        SceneController.Instance.ReloadLevel(GameManager.Instance.HeroScript.HeroLevelId);
    }

    public void ReviveByVideo()
    {
        AdManager.Instance.ShowRewardVideo( RewardVideoType.RVT_Revive );
    }

    public void CancelRevive()
    {
        GameManager.Instance.NotifyCancelRevive();
    }
}
