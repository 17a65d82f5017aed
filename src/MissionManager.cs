using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the missions' progress and announces each one completed.
/// </summary>
public class MissionManager : MonoBehaviour
{
    private static MissionManager _Instance = null;

    public List<Mission> MissionList = new List<Mission>();

    public static MissionManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (MissionManager)FindObjectOfType(typeof(MissionManager));
            }
            return _Instance;
        }
    }

    public void UpdateMissionStatus(MissionID id, float value)
    {
        foreach (Mission m in MissionList)
        {
            if (m.ID == id && !m.IsCompleted)
            {
                m.Progress += value;
                if (m.IsCompleted)
                {
                    GameObject notif = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.MissionNotif);
                    notif.GetComponent<MissionNotification>().Deploy(string.Format(MissionCompletionString(id), m.TargetValue));
                }
            }
        }
    }

    /// <summary>
    /// A format pattern that takes the mission's target value.
    /// </summary>
    public string MissionCompletionString(MissionID id)
    {
        switch (id)
        {
            case MissionID.KillEnemy:
                return "Kill {0} enemies";
            default:
                return id.ToString() + " {0}";
        }
    }

    /// <summary>
    /// Fills the root's rows, one a mission in order, with its text and progress; rows left over
    /// are hidden. The rows look the same on every screen.
    /// </summary>
    public void DisplayMissions(Transform root, PopUpScreenID screenId)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            Transform row = root.GetChild(i);
            row.gameObject.SetActive(i < MissionList.Count);
            if (i < MissionList.Count)
            {
                Mission m = MissionList[i];
                row.GetComponent<Text>().text = string.Format(MissionCompletionString(m.ID), m.TargetValue) + "  " + Mathf.Min(m.Progress, m.TargetValue) + "/" + m.TargetValue;
            }
        }
    }
}
