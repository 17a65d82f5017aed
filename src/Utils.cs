using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Marks a position that is not set.
    /// </summary>
    public static readonly Vector3 InValidVector = new Vector3(-99999f, -99999f, -99999f);

    /// <summary>
    /// Reads "x,y,z" or "x,y" (z is then 0), as the level XML writes them.
    /// </summary>
    public static Vector3 Vector3FromString(string str)
    {
        string[] parts = str.Split(',');
        Vector3 v = Vector3.zero;
        v.x = float.Parse(parts[0], CultureInfo.InvariantCulture);
        v.y = float.Parse(parts[1], CultureInfo.InvariantCulture);
        if (parts.Length > 2)
            v.z = float.Parse(parts[2], CultureInfo.InvariantCulture);
        return v;
    }

    /// <summary>
    /// Splits a comma list, trimming each entry and dropping empty ones: " 1, 2," gives "1" and "2".
    /// </summary>
    public static List<string> StringToStringList(string str)
    {
        List<string> list = new List<string>();
        foreach (string s in str.Split(','))
        {
            if (s.Trim().Length > 0)
                list.Add(s.Trim());
        }
        return list;
    }

    /// <summary>
    /// The first direct child with the tag, or null.
    /// </summary>
    public static Transform GetChildObjectWithTag(Transform parentT, string tag)
    {
        foreach (Transform child in parentT)
        {
            if (child.tag == tag)
                return child;
        }
        return null;
    }

    /// <summary>
    /// Minutes and seconds, e.g. 125 gives "02:05".
    /// </summary>
    public static string FormatTime(int seconds)
    {
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }
}
