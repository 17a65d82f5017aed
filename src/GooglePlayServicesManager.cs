using UnityEngine;

/// <summary>
/// Signs the player in to the games service at start; once signed in, the pending achievements are
/// sent.
/// </summary>
public class GooglePlayServicesManager : MonoBehaviour
{
    private static GooglePlayServicesManager _Instance = null;

    public static GooglePlayServicesManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (GooglePlayServicesManager)FindObjectOfType(typeof(GooglePlayServicesManager));
            }
            return _Instance;
        }
    }

    public bool IsUserOnline
    {
        get { return Social.localUser.authenticated; }
    }

    void Start()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                AchievementsManager.Instance.SubmitPendingAchievementsFromPrefs();
            }
        });
    }
}
