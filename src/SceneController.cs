using UnityEngine;

/// <summary>
/// Reloads the hero's level when the player revives.
/// </summary>
public class SceneController : MonoBehaviour
{
    private static SceneController _Instance = null;

    public static SceneController Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (SceneController)FindObjectOfType(typeof(SceneController));
            }
            return _Instance;
        }
    }

    /// <summary>
    /// The revive: the level is loaded again and the run goes on from its start.
    /// </summary>
    public void ReloadLevel(int levelId)
    {
        InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.Revive).SetActive(false);
        GameManager.Instance.RestartLevel(levelId);
        AchievementsManager.Instance.OnRevive();
    }
}
