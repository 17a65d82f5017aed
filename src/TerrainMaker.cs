/*
 * Turns a level's XML into terrain sections and later starts their cleanup. For each
 * terrain_section node, LoadFromXml takes a pooled section and returns markers left over from that
 * section's last use. It then places the section's ends, control points and optional features,
 * shifting every position by offset, has the section build its meshes, and records it. Update
 * compares each recorded section's RightLimitX with the camera's MinX and starts that section's
 * InitiateClean coroutine just once. The section reports back through NotifyTerrainSectionRemoval,
 * which forgets it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Builds the terrain sections of a loaded level and starts cleaning those the camera has passed.
/// </summary>
public class TerrainMaker : MonoBehaviour
{
    private static TerrainMaker _Instance = null;

    public Transform BasePosT;
    public bool IsGapFillModeOn = false;
    public PhysicsMaterial2D GrassMaterial;

    /// <summary>
    /// Every section built and not yet removed; PassedSectionList holds those whose cleanup has
    /// started, so the coroutine starts only once per section.
    /// </summary>
    private List<TerrainSection> SectionList = new List<TerrainSection>();
    private List<TerrainSection> PassedSectionList = new List<TerrainSection>();

    public static TerrainMaker Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (TerrainMaker)FindObjectOfType(typeof(TerrainMaker));
            }
            return _Instance;
        }
    }

    void Update()
    {
        float minX = MainCameraScript.Instance.MinX;
        // Loops over a copy, so the lists can change during the loop; a started coroutine runs at
        // once up to its first yield.
        foreach (TerrainSection section in SectionList.ToArray())
        {
            // Example: a section with RightLimitX 50 counts as passed once MinX is 50.01; at
            // exactly 50 it does not.
            if (!PassedSectionList.Contains(section) && minX > section.RightLimitX)
            {
                PassedSectionList.Add(section);
                section.StartCoroutine(section.InitiateClean());
            }
        }
    }

    public void NotifyTerrainSectionRemoval(TerrainSection section)
    {
        SectionList.Remove(section);
        PassedSectionList.Remove(section);
    }

    /// <summary>
    /// Builds every terrain_section of the level, shifted by offset, and returns the x of the
    /// level's right end.
    /// </summary>
    public float LoadFromXml(XmlNode rootNode, Transform terrainRootT, Vector3 offset)
    {
        // A level with no terrain_section node returns offset.x itself.
        float endX = offset.x;
        foreach (XmlNode sectionNode in rootNode.SelectNodes("terrain_section"))
        {
            TerrainSection section = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Terrain_Section).GetComponent<TerrainSection>();
            section.transform.parent = terrainRootT;
            // A section reused from the pool gives the markers of its last use back to their pools.
            foreach (string marker in new[] { "Night_R", "Ghost_activator", "Hero_stop_point" })
            {
                Transform markerT = section.transform.Find(marker);
                if (markerT != null)
                {
                    // Removed from the cleaner first, so the same object is not pooled a second
                    // time later by its timer.
                    GenericObjectCleaner.Instance.RemoveObject(markerT.gameObject);
                    // Hero_stop_point goes to the HeroStopPoint pool; the night and ghost markers
                    // go to CameraTarget.
                    PoolManager.Instance.ReturnObjectToPool(marker == "Hero_stop_point" ? ObjectPool.PoolType.HeroStopPoint : ObjectPool.PoolType.CameraTarget, markerT.gameObject);
                }
            }
            section.transform.Find("L").position = ReadPos(sectionNode, "l_pos") + offset;
            section.transform.Find("R").position = ReadPos(sectionNode, "r_pos") + offset;
            // Read only after R has been moved; endX keeps the largest value over all sections.
            endX = Mathf.Max(endX, section.RightLimitX);

            XmlNode controlPointsNode = sectionNode.SelectSingleNode("control_points");
            // Every child node of control_points becomes one pooled point, parented under the
            // section's ControlPointsRoot.
            foreach (XmlNode pointNode in controlPointsNode)
            {
                GameObject point = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Terrain_CP);
                point.tag = "terrain_node";
                point.transform.parent = section.ControlPointsRoot.transform;
                point.transform.position = ReadPos(pointNode, "pos") + offset;
            }
            // is_floating must be present on control_points, and only the exact text 1 makes the
            // section floating.
            if (controlPointsNode.Attributes["is_floating"].Value == "1")
                section.SetLocalBaseY(ReadFloat(controlPointsNode, "local_base_y") + offset.y);

            // Presence alone sets the flag, so is_inverted="0" also gives true.
            section.IsInverted = sectionNode.Attributes["is_inverted"] != null;
            // The setter also marks the section as holding stone tiles, which the night marker needs
            // too, so it is written only for a change or a night marker.
            bool isAllStone = sectionNode.Attributes["is_all_stone_seg"] != null;
            if (section.IsAllStoneSegment != isAllStone || sectionNode.Attributes["night_r_pos"] != null)
                section.IsAllStoneSegment = isAllStone;

            if (sectionNode.Attributes["stone_l_pos"] != null || sectionNode.Attributes["stone_r_pos"] != null)
            {
                // A missing side gets Utils.InValidVector, so one of the two attributes is enough
                // to call SetStoneTileLimits.
                Vector3 lPos = sectionNode.Attributes["stone_l_pos"] != null ? ReadPos(sectionNode, "stone_l_pos") + offset : Utils.InValidVector;
                Vector3 rPos = sectionNode.Attributes["stone_r_pos"] != null ? ReadPos(sectionNode, "stone_r_pos") + offset : Utils.InValidVector;
                section.SetStoneTileLimits(lPos, rPos);
            }
            if (sectionNode.Attributes["night_r_pos"] != null)
                section.SetNightShiftMarker(ReadPos(sectionNode, "night_r_pos") + offset);
            if (sectionNode.Attributes["ghost_act_pos"] != null)
                section.SetGhostActivator(ReadPos(sectionNode, "ghost_act_pos") + offset);
            if (sectionNode.Attributes["hero_stop_point"] != null)
            {
                XmlAttribute tutIdAttr = sectionNode.Attributes["tut_id"];
                // tut_id is optional and defaults to Tutorial.ID.Invalid; hero_stop_dur is
                // required whenever hero_stop_point is given.
                Tutorial.ID tutId = tutIdAttr != null ? Tutorial.GetIDFromString(tutIdAttr.Value) : Tutorial.ID.Invalid;
                section.DeployStopPoint(ReadPos(sectionNode, "hero_stop_point") + offset, ReadFloat(sectionNode, "hero_stop_dur"), tutId);
            }
            if (sectionNode.Attributes["respawn_x"] != null)
                section.SetRespawnXPos(ReadFloat(sectionNode, "respawn_x") + offset.x);

            // In play mode the section makes its grass edge and its meshes here.
            section.Initialize();
            section.GenerateGrassMeshes();
            section.GenerateTerrainMeshes();
            section.FinishProcessing();
            // Recorded so that Update can start its cleanup once the camera passes it.
            SectionList.Add(section);
        }
        return endX;
    }

    static Vector3 ReadPos(XmlNode node, string attrName)
    {
        return Utils.Vector3FromString(node.Attributes[attrName].Value);
    }

    static float ReadFloat(XmlNode node, string attrName)
    {
        // The invariant culture makes "2.5" read as 2.5 even on devices whose locale uses a
        // decimal comma.
        return float.Parse(node.Attributes[attrName].Value, CultureInfo.InvariantCulture);
    }
}
