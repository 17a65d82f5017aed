// Stand-in for the Wwise sound engine's Unity integration (AkSoundEngine). Not the real engine: no
// sound is made; it keeps the events posted and those still playing, as a device would play them.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    private static uint LastPlayingID = 0;

    /// <summary>
    /// Stand-in only: every event posted, in order.
    /// </summary>
    public static List<string> PostedEvents = new List<string>();

    /// <summary>
    /// Stand-in only: the events playing, by playing id, until they are stopped.
    /// </summary>
    public static Dictionary<uint, string> PlayingEvents = new Dictionary<uint, string>();

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        PostedEvents.Add(eventName);
        LastPlayingID++;
        PlayingEvents[LastPlayingID] = eventName;
        return LastPlayingID;
    }

    public static void StopPlayingID(uint playingId)
    {
        PlayingEvents.Remove(playingId);
    }

    public static void StopAll()
    {
        PlayingEvents.Clear();
    }
}
