/*
 * Edits the profile name, prefilled from GameDataManager on enable. A logged-in player's name goes
 * to PlayFabManager, a guest's goes to PlayerPrefs and GameDataManager, and the screen then
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameEntryScreen : MonoBehaviour {

    public InputField TextInputField;

	void OnEnable()
	{
		TextInputField.text = GameDataManager.Instance.PlayerProfileName;
	}

	public void OnEnterName()
	{
		if(PlayFabManager.IsLoggedIn)
		{
			PlayFabManager.Instance.UpdatePlayerName(TextInputField.text);
		}
		else
		{
			// Save name locally for guest login
			PlayerPrefs.SetString("playfab_name_to_update", TextInputField.text);
			PlayerPrefs.SetString("guest_login_name", TextInputField.text);  // Also save as guest login name
			// Writes the PlayerPrefs values to disk right away.
			PlayerPrefs.Save();
			
			// Update locally
			if(GameDataManager.Instance != null)
			{
				GameDataManager.Instance.SetPlayerProfileName(TextInputField.text);
			}
		}
		InGameUIManager.Instance.TurnNameEntryScreen (false);
	}
}
