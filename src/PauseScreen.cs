/*
 * Fills the pause panel: depending on GameManager, either the missions list or the banner is
 * shown. The coin count adds CollectedCoinCount to TotalCoins, and retry appears only with enough
 * energy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseScreen : MonoBehaviour {

	public Text CoinCountText;
    public GameObject RetryButtonObj;

	public Transform ButtonRootT;
    public GameObject ShikariBanner;

	public void Display()
	{
        bool canShowMissions = GameManager.Instance.CanDisplayMissionsOnPauseScreen;

        transform.Find ("Missions").gameObject.SetActive (canShowMissions);
        ShikariBanner.SetActive(!canShowMissions);

        if(canShowMissions)
        {
		    MissionManager.Instance.DisplayMissions (transform.Find ("Missions"), PopUpScreenID.Pause);
        }

		// e.g. 1200 in TotalCoins plus 35 collected shows 1235.
		CoinCountText.text = (GameDataManager.Instance.TotalCoins + GameDataManager.Instance.CollectedCoinCount).ToString();

        RetryButtonObj.SetActive(GameDataManager.Instance.HaveEnoughEnergy);
	}
}
