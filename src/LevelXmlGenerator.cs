using System.Xml;
using UnityEngine;

/// <summary>
/// Exports the level under its roots to one XML document, and loads a level document from
/// Resources/Levels back into the scene at LevelPositionOffset.
/// </summary>
public class LevelXmlGenerator : MonoBehaviour
{
    private static LevelXmlGenerator _Instance = null;

    /// <summary>
    /// Where the next loaded level starts; each load moves it on to that level's right end.
    /// </summary>
    public Vector3 LevelPositionOffset = Vector3.zero;
    public bool IsInNightMode = false;
    /// <summary>
    /// Set for a scene whose level comes from XML, and by every load.
    /// </summary>
    public bool IsLevelLoadedFromXml = false;
    /// <summary>
    /// Set for a scene whose level is being exported: its coin groups are built at once.
    /// </summary>
    public bool IsLevelExportingToXml = false;

    public Transform TerrainRootT;
    public Transform CoinRegionRootT;
    public Transform DecoratorRootT;
    public Transform EnemiesRootT;
    public GameObject TutorialPackagesRoot;

    public static LevelXmlGenerator Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (LevelXmlGenerator)FindObjectOfType(typeof(LevelXmlGenerator));
            }
            return _Instance;
        }
    }

    public XmlDocument ExportLevel()
    {
        XmlDocument doc = new XmlDocument();
        XmlElement levelElement = (XmlElement)doc.AppendChild(doc.CreateElement("level"));

        foreach (Transform t in TerrainRootT)
        {
            TerrainSection section = t.GetComponent<TerrainSection>();
            if (section != null)
                levelElement.AppendChild(section.GetXml(doc));
        }
        levelElement.AppendChild(CoinController.GetXml(doc, CoinRegionRootT));
        levelElement.AppendChild(Decorator.GetXml(doc, DecoratorRootT));
        Enemy.InitStaticData();
        levelElement.AppendChild(Enemy.GetXml(doc, EnemiesRootT));
        levelElement.AppendChild(Tutorial.Instance.GetXml(doc, TutorialPackagesRoot));
        return doc;
    }

    public void LoadLevel(int levelNum)
    {
        TextAsset levelAsset = (TextAsset)Resources.Load("Levels/" + levelNum, typeof(TextAsset));
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(levelAsset.text);
        XmlNode rootNode = doc.DocumentElement;

        IsLevelLoadedFromXml = true;
        Enemy.InitStaticData();
        Decorator.InitStaticData();
        CoinController.ClearData();

        float endX = TerrainMaker.Instance.LoadFromXml(rootNode, TerrainRootT, LevelPositionOffset);
        CoinController.LoadFromXml(rootNode, CoinRegionRootT);
        Decorator.LoadFromXml(rootNode, DecoratorRootT);
        Enemy.LoadFromXml(rootNode, EnemiesRootT);
        Tutorial.Instance.LoadFromXml(rootNode, TutorialPackagesRoot);

        LevelPositionOffset = new Vector3(endX, LevelPositionOffset.y, LevelPositionOffset.z);
    }
}
