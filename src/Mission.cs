/// <summary>
/// A goal such as killing 5 enemies; Progress grows until it reaches TargetValue.
/// </summary>
[System.Serializable]
public class Mission
{
    public MissionID ID;
    public int TargetValue;
    public float Progress;

    public bool IsCompleted
    {
        get { return Progress >= TargetValue; }
    }
}
