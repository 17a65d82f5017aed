using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Posts the game's sound events to Wwise, honouring the music and sound settings. Events named
/// "Loop_..." play until their "Stop_Loop_..." event; they are the sounds ResumeLoopSounds starts
/// again.
/// </summary>
public class WWisePlayer : MonoBehaviour
{
    private static WWisePlayer _Instance = null;

    public string GameMusicEvent = "Play_Game_Music";

    private List<uint> MusicPlayingIDList = new List<uint>();
    private List<uint> SoundPlayingIDList = new List<uint>();
    /// <summary>
    /// The loop sounds playing, by event name, with their object and playing id.
    /// </summary>
    private Dictionary<string, GameObject> LoopSoundDict = new Dictionary<string, GameObject>();
    private Dictionary<string, uint> LoopPlayingIDDict = new Dictionary<string, uint>();

    public static WWisePlayer Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (WWisePlayer)FindObjectOfType(typeof(WWisePlayer));
            }
            return _Instance;
        }
    }

    public void PostSoundEvent(GameObject go, string eventName, bool isMusic)
    {
        if (eventName.StartsWith("Stop_Loop_"))
        {
            string loopName = eventName.Substring("Stop_".Length);
            LoopSoundDict.Remove(loopName);
            StopLoop(loopName);
        }
        else if (eventName.StartsWith("Loop_"))
        {
            StopLoop(eventName);
            LoopSoundDict[eventName] = go;
        }

        if (isMusic ? !GameDataManager.Instance.IsMusicOn : !GameDataManager.Instance.IsSoundOn)
            return;

        uint playingID = AkSoundEngine.PostEvent(eventName, go);
        if (isMusic)
            MusicPlayingIDList.Add(playingID);
        else
            SoundPlayingIDList.Add(playingID);
        if (LoopSoundDict.ContainsKey(eventName))
            LoopPlayingIDDict[eventName] = playingID;
    }

    void StopLoop(string loopName)
    {
        uint playingID;
        if (LoopPlayingIDDict.TryGetValue(loopName, out playingID))
        {
            AkSoundEngine.StopPlayingID(playingID);
            LoopPlayingIDDict.Remove(loopName);
        }
    }

    public void PlayGameMusic()
    {
        PostSoundEvent(gameObject, GameMusicEvent, true);
    }

    public void StopAllMusic()
    {
        foreach (uint playingID in MusicPlayingIDList)
            AkSoundEngine.StopPlayingID(playingID);
        MusicPlayingIDList.Clear();
    }

    /// <summary>
    /// Stops every sound but the music; the loop sounds are remembered for ResumeLoopSounds.
    /// </summary>
    public void StopAllSounds()
    {
        foreach (uint playingID in SoundPlayingIDList)
            AkSoundEngine.StopPlayingID(playingID);
        SoundPlayingIDList.Clear();
        LoopPlayingIDDict.Clear();
    }

    public void ResumeLoopSounds()
    {
        foreach (KeyValuePair<string, GameObject> loop in new Dictionary<string, GameObject>(LoopSoundDict))
            PostSoundEvent(loop.Value, loop.Key, false);
    }
}
