/// <summary>
/// The pop-up screens InGameUIManager holds; the value is the screen's index in its list.
/// </summary>
public enum PopUpScreenID
{
    Pause,
    Settings,
    GameOver,
    Revive,
    LevelUp,
    MissionResult,
    EnergyRegain,
    GPS,
    NameEntry,
    Leaderboard,
    UnlockUtilities,
    StoryScreen
}
