/// <summary>
/// The story sound clips: episode number, then the clip's number in that episode.
/// </summary>
public enum AudioFXId
{
    None,
    St0ry1_1,
    St0ry1_2,
    St0ry1_3,
    St0ry1_4,
    St0ry1_5,
    St0ry1_6,
    St0ry1_7,
    St0ry1_8,
    St0ry1_9,
    St0ry2_1,
    St0ry2_2,
    St0ry2_3,
    St0ry3_1,
    St0ry3_2,
    St0ry3_3,
    St0ry3_4,
    St0ry3_5,
    St0ry4_1,
    St0ry4_2,
    St0ry4_3,
    St0ry4_4,
    St0ry5_1,
    St0ry5_2,
    St0ry5_3
}
