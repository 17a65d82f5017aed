/*
 * Fills the game-over panel with the distance in metres and the coin count, and shows the retry
 * button only when GameDataManager reports enough energy.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverScreen : MonoBehaviour {

	public Text DistanceText;
	public Text CoinText;
    public GameObject RetryButtonObj;

	public void SetData(int distance ,int nCoins)
	{
		DistanceText.text = distance.ToString() + " m";
		CoinText.text = nCoins.ToString ();

        RetryButtonObj.SetActive(GameDataManager.Instance.HaveEnoughEnergy);
	}
}
