using UnityEngine;

/// <summary>
/// Plays the sound of its object hitting the terrain, unless the sound is switched off.
/// </summary>
public class TerrainHitSoundPlayer : MonoBehaviour
{
    public string SoundEventName = "Terrain_Hit";

    private bool IsSoundOn = true;

    public void PlaySound()
    {
        if (IsSoundOn)
        {
            WWisePlayer.Instance.PostSoundEvent(gameObject, SoundEventName, false);
        }
    }

    public void SetSoundState(bool isOn)
    {
        IsSoundOn = isOn;
    }
}
