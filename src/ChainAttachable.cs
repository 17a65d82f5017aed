using UnityEngine;

/// <summary>
/// An object hung on a chain, such as a crate or a weight.
/// </summary>
public class ChainAttachable : MonoBehaviour
{
    /// <summary>
    /// Landing on the terrain plays the object's terrain-hit sound.
    /// </summary>
    public void NotifyTerrainTouch()
    {
        TerrainHitSoundPlayer soundPlayer = GetComponent<TerrainHitSoundPlayer>();
        if (soundPlayer != null)
        {
            soundPlayer.PlaySound();
        }
    }
}
