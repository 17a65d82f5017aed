/*
 * Serializable pair of parallel lists: subtitle lines and how long each stays on screen.
 */
using System.Collections.Generic;

[System.Serializable]
public class Dialogue
{
    public List<string> StringsList = new List<string>(1);

    public List<float> DurationList = new List<float>(1);
}
