/*
 * Switches the game's pop-up screens on and off; the screens are kept in PopUpScreenList in
 * PopUpScreenID order. Each Turn method activates or deactivates the screen object through
 * TurnScreen. When it turns a screen on, it then calls that screen component's own Display, after
 * the object is active. The pause screen also freezes time, and closing the unlock screen sets
 * time running again. The story subtitle is written straight to StorySubtitleText.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the pop-up screens and turns them on and off; a screen turned on is shown and its Display
/// called.
/// </summary>
public class InGameUIManager : MonoBehaviour
{
    private static InGameUIManager _Instance = null;

    /// <summary>
    /// Indexed by PopUpScreenID.
    /// </summary>
    public List<GameObject> PopUpScreenList = new List<GameObject>();
    public Text StorySubtitleText;

    public static InGameUIManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (InGameUIManager)FindObjectOfType(typeof(InGameUIManager));
            }
            return _Instance;
        }
    }

    public GameObject GetPopUpScreen(PopUpScreenID id)
    {
        // The enum value is the list index, so the inspector order must match PopUpScreenID; an id
        // past the end of the list throws ArgumentOutOfRangeException.
        return PopUpScreenList[(int)id];
    }

    T TurnScreen<T>(PopUpScreenID id, bool isOn) where T : Component
    {
        GameObject screen = GetPopUpScreen(id);
        screen.SetActive(isOn);
        // The component is fetched whether the screen went on or off, and the callers call Display
        // on it, so each screen object must carry a T.
        return screen.GetComponent<T>();
    }

    public void TurnEnergyRegainScreen(bool isOn)
    {
        EnergyRegainScreen screen = TurnScreen<EnergyRegainScreen>(PopUpScreenID.EnergyRegain, isOn);
        if (isOn)
            screen.Display();
    }

    public void TurnGPSScreen(bool isOn)
    {
        GPSScreen screen = TurnScreen<GPSScreen>(PopUpScreenID.GPS, isOn);
        if (isOn)
            screen.Display();
    }

    public void TurnLeaderboardScreen(bool isOn, bool aroundPlayer)
    {
        LeaderboardScreen screen = TurnScreen<LeaderboardScreen>(PopUpScreenID.Leaderboard, isOn);
        if (isOn)
            screen.Display(aroundPlayer);
    }

    /// <summary>
    /// The pause and resume buttons: time stops while the pause screen shows.
    /// </summary>
    public void TurnPauseScreen(bool isOn)
    {
        PauseScreen screen = TurnScreen<PauseScreen>(PopUpScreenID.Pause, isOn);
        if (isOn)
            screen.Display();
        // Turning the screen off sets the speed to 1, whatever it was before the pause.
        Time.timeScale = isOn ? 0f : 1f;
    }

    public void TurnReviveScreen(bool isOn)
    {
        ReviveScreen screen = TurnScreen<ReviveScreen>(PopUpScreenID.Revive, isOn);
        if (isOn)
            screen.Display();
    }

    public void TurnNameEntryScreen(bool isOn)
    {
        // This screen is only shown or hidden and gets no Display call.
        TurnScreen<NameEntryScreen>(PopUpScreenID.NameEntry, isOn);
    }

    public void TurnSettingsScreen(bool isOn)
    {
        SettingsScreen screen = TurnScreen<SettingsScreen>(PopUpScreenID.Settings, isOn);
        if (isOn)
            screen.Display();
    }

    public void TurnStoryScreen(bool isOn)
    {
        StoryScreen screen = TurnScreen<StoryScreen>(PopUpScreenID.StoryScreen, isOn);
        if (isOn)
            screen.Display();
    }

    /// <summary>
    /// The unlock screen closes and time runs again.
    /// </summary>
    public void UtilityUnlockByVideoCancel()
    {
        // Reached from AdManager once an unlock video finishes; it bypasses TurnScreen, so no
        // component is looked up on this screen.
        GetPopUpScreen(PopUpScreenID.UnlockUtilities).SetActive(false);
        Time.timeScale = 1f;
    }

    public void SetStorySubtitleText(string text)
    {
        StorySubtitleText.text = text;
    }
}
