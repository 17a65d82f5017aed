/*
 * Toggles the music, sound and tutorial settings stored on GameDataManager. Each setting has a
 * pair of button objects: index 0 shows when the setting is off and index 1 when it is on. Every
 * setter writes the value, refreshes its pair, and for music and sound also tells WWisePlayer.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreen : MonoBehaviour {

	GameDataManager MyGameDataManager;

	public GameObject[] MusicButtons = new GameObject[2];
	public GameObject[] SoundButtons = new GameObject[2];
	public GameObject[] TutorialButtons = new GameObject[2];

	public void Display()
	{
		// Cached on the first Display, so Display must run before any setter or refresh uses it.
		if(MyGameDataManager == null)
		{
			MyGameDataManager = GameDataManager.Instance;
		}

		RefreshMusicButtons ();
		RefreshSoundButtons ();
		RefreshTutButtons ();
	}

	void RefreshMusicButtons()
	{
		MusicButtons [0].SetActive (!MyGameDataManager.IsMusicOn);
		MusicButtons [1].SetActive (MyGameDataManager.IsMusicOn);
	}

	void RefreshSoundButtons()
	{
		SoundButtons [0].SetActive (!MyGameDataManager.IsSoundOn);
		SoundButtons [1].SetActive (MyGameDataManager.IsSoundOn);
	}

	void RefreshTutButtons()
	{
		TutorialButtons [0].SetActive (!MyGameDataManager.IsTutorialOn);
		TutorialButtons [1].SetActive (MyGameDataManager.IsTutorialOn);
	} 

	public void SetMusic(bool isOn)
	{
		MyGameDataManager.IsMusicOn = isOn;
		RefreshMusicButtons ();

        if (!isOn)
        {
            WWisePlayer.Instance.StopAllMusic();
        }
        else
        {
            WWisePlayer.Instance.PlayGameMusic();
        }
	}

	public void SetSound(bool isOn)
	{
		MyGameDataManager.IsSoundOn = isOn;
		RefreshSoundButtons ();

        if (!isOn)
        {
            WWisePlayer.Instance.StopAllSounds();
        }
        else
        {
            // Turning sound back on asks WWisePlayer to resume looping sounds.
            WWisePlayer.Instance.ResumeLoopSounds();
        }
	}
	
	public void SetTutorial(bool isOn)
	{
		MyGameDataManager.IsTutorialOn = isOn;
		RefreshTutButtons ();
	}

	public void Cancel()
	{
		InGameUIManager.Instance.TurnSettingsScreen (false);
	}
}
