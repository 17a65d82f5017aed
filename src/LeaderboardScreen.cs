/*
 * Drives the leaderboard panel. Display shows the loading text and asks LeaderboardController for
 * the board, and UpdateData or ShowErrorMessage then swap that text for the rows or an error
 * message. Rows come from a fixed pool matched to entries by index, the player's own row gets the
 * green bar, and leftover rows are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardScreen : MonoBehaviour {

	public List<GameObject> EntriesList = new List<GameObject>();
	public GameObject LoadingText;
	public GameObject ErrorMsgText;
	public GameObject EntriesRoot;

	public Sprite BlueBar;
	public Sprite GreenBar;

	/// <summary>
	/// Kept from Display so UpdateData knows whether the around-player list was requested; only the
	/// other list puts the player into the last row.
	/// </summary>
	bool IsAroundPlayer;

	public void Display(bool aroundPlayerScore)
	{
		LoadingText.SetActive (true);
		EntriesRoot.SetActive (false);
		ErrorMsgText.SetActive (false);

		LeaderboardController.Instance.TryGetLeaderBoard (aroundPlayerScore);
		IsAroundPlayer = aroundPlayerScore;
	}

	public void UpdateData(List<LeaderboardData> leaderboardEntryList)
	{
		ErrorMsgText.SetActive (false);
		LoadingText.SetActive (false);
		
		EntriesRoot.SetActive (true);
		int iter = 0;

		string playerId = PlayFabManager.Instance.PlayFabId;

		// Fills only as many rows as both the pool and the entry list hold, and iter keeps its
		// final value so the loop below hides the rest.
		for(iter = 0; iter < Mathf.Min(EntriesList.Count, leaderboardEntryList.Count); iter++)
		{
			GameObject entryObj = EntriesList[iter];
			entryObj.SetActive(true);

			if(string.Equals(leaderboardEntryList[iter].PlayFabId,playerId))
			{
				entryObj.transform.Find("BG").GetComponent<Image>().sprite = GreenBar;
			}
			else
			{
				entryObj.transform.Find("BG").GetComponent<Image>().sprite = BlueBar;
			}

			// last entry
			if(iter == EntriesList.Count - 1 &&
				!IsAroundPlayer &&
				LeaderboardController.Instance.PlayerRank > 0 &&
				LeaderboardController.Instance.PlayerRank > EntriesList.Count - 1)
			{
				// The player's rank is zero-based and lies past the rows shown, so the last row
				// shows the player instead; e.g. with 10 rows and PlayerRank 24, row 10 reads "25
				// name".
				int rank = LeaderboardController.Instance.PlayerRank + 1;
				
				entryObj.transform.Find ("Name").GetComponent<Text> ().text = rank.ToString () + "  " + PlayFabManager.Instance.PlayerProfileName;
				entryObj.transform.Find ("Score").GetComponent<Text> ().text = LeaderboardController.Instance.PlayerScore.ToString ();
		
				entryObj.transform.Find("BG").GetComponent<Image>().sprite = GreenBar;
			}
			else
			{
				// Positions are zero-based, so position 0 is displayed as rank 1.
				int rank = leaderboardEntryList[iter].Position + 1;
				entryObj.transform.Find("Name").GetComponent<Text>().text = rank.ToString() + "  " + leaderboardEntryList[iter].Name;
				entryObj.transform.Find("Score").GetComponent<Text>().text = leaderboardEntryList[iter].Score.ToString();
			}
		}

		for(int iter1 = iter; iter1 < EntriesList.Count; iter1 ++)
		{
			GameObject entryObj = EntriesList[iter1];
			entryObj.SetActive(false);
		}
	}

	public void ShowErrorMessage(string errMsg){
		LoadingText.SetActive (false);
		EntriesRoot.SetActive (false);
		ErrorMsgText.SetActive (true);

		ErrorMsgText.GetComponent<Text> ().text = errMsg;
	}

	public void CancelLeaderboard()
	{
		InGameUIManager.Instance.TurnLeaderboardScreen (false, false);
	}
}
