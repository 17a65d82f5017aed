using UnityEngine;

/// <summary>
/// Plays the story clips, each as the sound event of the same name.
/// </summary>
public class AudioFXManager : MonoBehaviour
{
    private static AudioFXManager _Instance = null;

    public static AudioFXManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (AudioFXManager)FindObjectOfType(typeof(AudioFXManager));
            }
            return _Instance;
        }
    }

    public void Play(AudioFXId id)
    {
        if (id != AudioFXId.None)
        {
            WWisePlayer.Instance.PostSoundEvent(gameObject, id.ToString(), false);
        }
    }
}
