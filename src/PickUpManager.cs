/*
 * Records pick-up unlocks in PlayerPrefs: each Unlock method writes 1 under its own key, and
 * calling one again just writes 1 again. Nothing here reads the flags back or clears them.
 */
using UnityEngine;

/// <summary>
/// Keeps which pick-ups the player has unlocked, in PlayerPrefs.
/// </summary>
public class PickUpManager : MonoBehaviour
{
    private static PickUpManager _Instance = null;

    public static PickUpManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (PickUpManager)FindObjectOfType(typeof(PickUpManager));
            }
            return _Instance;
        }
    }

    public void UnlockGenericPickUps()
    {
        PlayerPrefs.SetInt("pickup_generic_unlocked", 1);
    }

    public void UnlockFlyPickUp()
    {
        PlayerPrefs.SetInt("pickup_fly_unlocked", 1);
    }

    public void UnlockShieldPickUp()
    {
        PlayerPrefs.SetInt("pickup_shield_unlocked", 1);
    }
}
