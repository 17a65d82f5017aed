/*
 * Writes scenery props under a root transform to XML, and places them again from pooled objects
 * when a level loads. GetXml stores each child's type name, position, rotation and local scale.
 * LoadFromXml reads these back, turns the type name into the enum with StringToType, picks the
 * matching pool with GetPoolType, and adds the level position offset to the position only. Each
 * loaded prop is handed to GenericObjectCleaner, and if it has a sprite it is tinted for night or
 * day. The static list is refilled on every export and emptied by InitStaticData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class Decorator : MonoBehaviour
{
    /// <summary>
    /// Member names are written to XML by ToString and read back by StringToType. Renaming or
    /// adding a member therefore changes the saved format and needs matching cases in StringToType
    /// and GetPoolType. None is the fallback for names that are not recognised.
    /// </summary>
    public enum Type
    {
        Plant0,
        Plant1,
        Plant2,
        Plant3,
        Plant4,
        Plant5,
        Tree0,
        Tree1,
        Tree2,
        Tree3,
        Mushroom0,
        Mushroom1,
        Mushroom2,
        Rock0,
        Rock1,
        DinoSkeleton0,
        Bush0,
        Bush1,
        Flower0,
        Flower1,
        None,
    }
    public Type DecoratorType;

    /// <summary>
    /// Shared by all decorators; in this code it only holds the root's children while GetXml writes
    /// them out.
    /// </summary>
    private static List<Decorator> DecoratorList = new List<Decorator>();
    private Transform MyTransform;
    private GameManager MyGameManager;
    private bool ParallaxOn;
    
    public static void InitStaticData()
    {
        DecoratorList.Clear();
    }

    void Awake()
    {
        MyTransform = transform;
        MyGameManager = GameManager.Instance;
        // Fixed once in Awake from the starting depth: true only for z greater than 8, so a prop
        // at exactly 8 gets false.
        ParallaxOn = MyTransform.position.z > 8;
    }

    public static XmlElement GetXml(XmlDocument doc, Transform decorRoot)
    {
        // A missing root yields null instead of an empty decorator_list element.
        if (decorRoot == null)
            return null;

        XmlElement decorListElement = doc.CreateElement("decorator_list");
        // Cleared first so a repeated export does not write earlier props twice. Only direct
        // children that carry a Decorator are collected.
        DecoratorList.Clear();
        foreach (Transform t in decorRoot)
        {
            Decorator d = t.GetComponent<Decorator>();
            if (d != null)
                DecoratorList.Add(d);
        }

        decorListElement.SetAttribute("count", DecoratorList.Count.ToString());
        foreach (Decorator decorator in DecoratorList)
        {
            XmlElement decoratorXml = (XmlElement)decorListElement.AppendChild(doc.CreateElement("decorator"));
            decoratorXml.SetAttribute("type", decorator.DecoratorType.ToString());
            // Three decimals in invariant culture keep a point separator in any locale. Position
            // and rotation are world values, while scale is the local one.
            decoratorXml.SetAttribute("pos", string.Format(CultureInfo.InvariantCulture, "{0:0.000}", decorator.transform.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.000}", decorator.transform.position.y) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.000}", decorator.transform.position.z));
            decoratorXml.SetAttribute("rotation", string.Format(CultureInfo.InvariantCulture, "{0:0.000}", decorator.transform.eulerAngles.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.000}", decorator.transform.eulerAngles.y) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.000}", decorator.transform.eulerAngles.z));
            decoratorXml.SetAttribute("local_scale", string.Format(CultureInfo.InvariantCulture, "{0:0.000}", decorator.transform.localScale.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.000}", decorator.transform.localScale.y) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.000}", decorator.transform.localScale.z));
        }

        return decorListElement;
    }

    public static void LoadFromXml(XmlNode rootNode, Transform decorRoot)
    {
        // Returns without placing anything when either the root transform or the XML node is
        // missing.
        if (decorRoot == null || rootNode == null)
            return;

        Vector3 levelPosOffset = LevelXmlGenerator.Instance.LevelPositionOffset;
        XmlNode decoratorListNode = rootNode.SelectSingleNode("decorator_list");
        foreach (XmlNode decoratorNode in decoratorListNode)
        {
            Type decoratorType = StringToType(decoratorNode.Attributes["type"].Value);
            ObjectPool.PoolType poolType = GetPoolType(decoratorType);
            GameObject decoFromPool = PoolManager.Instance.FindInActiveObjectOfType(poolType);
            decoFromPool.transform.parent = decorRoot.transform;
            // Only the position gets the level offset; rotation and scale are applied exactly as
            // stored.
            decoFromPool.transform.position = Utils.Vector3FromString(decoratorNode.Attributes["pos"].Value) + levelPosOffset;
            Vector3 decoRot = Utils.Vector3FromString(decoratorNode.Attributes["rotation"].Value);
            // Rebuilds the rotation from the Euler angles in degrees that GetXml wrote.
            decoFromPool.transform.rotation = Quaternion.Euler(decoRot.x, decoRot.y, decoRot.z);
            decoFromPool.transform.localScale = Utils.Vector3FromString(decoratorNode.Attributes["local_scale"].Value); 
            // Each loaded prop is handed to GenericObjectCleaner together with the pool type it
            // was taken from.
            GenericObjectCleaner.Instance.AddPoolInfo(new GenericObjectCleaner.ObjectPoolInfo(decoFromPool, poolType, 15f));
            SpriteRenderer sr = decoFromPool.GetComponent<SpriteRenderer>();
            // Only props with a SpriteRenderer on their root object are tinted. Night mode turns
            // them black, and the white tint otherwise leaves the sprite's own colours unchanged.
            if (sr)
                sr.color = LevelXmlGenerator.Instance.IsInNightMode ? Color.black : Color.white;
        }
    }

    /// <summary>
    /// Maps each decorator type to its own pool. None, or any value without a case, logs a message
    /// and yields PoolType.None, which LoadFromXml passes to the pool lookup unchanged.
    /// </summary>
    private static ObjectPool.PoolType GetPoolType(Type decorType)
    {
        ObjectPool.PoolType poolType = ObjectPool.PoolType.None;
        switch (decorType)
        {
            case Type.Plant0:
                poolType = ObjectPool.PoolType.Decor_Plant0;
                break;

            case Type.Plant1:
                poolType = ObjectPool.PoolType.Decor_Plant1;
                break;

            case Type.Plant2:
                poolType = ObjectPool.PoolType.Decor_Plant2;
                break;

            case Type.Plant3:
                poolType = ObjectPool.PoolType.Decor_Plant3;
                break;

            case Type.Plant4:
                poolType = ObjectPool.PoolType.Decor_Plant4;
                break;

            case Type.Plant5:
                poolType = ObjectPool.PoolType.Decor_Plant5;
                break;

            case Type.Tree0:
                poolType = ObjectPool.PoolType.Decor_Tree0;
                break;

            case Type.Tree1:
                poolType = ObjectPool.PoolType.Decor_Tree1;
                break;

            case Type.Tree2:
                poolType = ObjectPool.PoolType.Decor_Tree2;
                break;

            case Type.Tree3:
                poolType = ObjectPool.PoolType.Decor_Tree3;
                break;

            case Type.Mushroom0:
                poolType = ObjectPool.PoolType.Decor_Mushroom0;
                break;

            case Type.Mushroom1:
                poolType = ObjectPool.PoolType.Decor_Mushroom1;
                break;

            case Type.Mushroom2:
                poolType = ObjectPool.PoolType.Decor_Mushroom2;
                break;

            case Type.Rock0:
                poolType = ObjectPool.PoolType.Decor_Rock0;
                break;

            case Type.Rock1:
                poolType = ObjectPool.PoolType.Decor_Rock1;
                break;

            case Type.Bush0:
                poolType = ObjectPool.PoolType.Decor_Bush0;
                break;

            case Type.Bush1:
                poolType = ObjectPool.PoolType.Decor_Bush1;
                break;

            case Type.Flower0:
                poolType = ObjectPool.PoolType.Decor_Flower0;
                break;

            case Type.Flower1:
                poolType = ObjectPool.PoolType.Decor_Flower1;
                break;

            case Type.DinoSkeleton0:
                poolType = ObjectPool.PoolType.Decor_DinoSkeleton0;
                break;

            default:
                Debug.Log("Unknown decorator type");
                break;
        }
        return poolType;
    }

    /// <summary>
    /// Matches the stored name exactly and case-sensitively against the enum names. Any other
    /// string logs a message and returns None, which GetPoolType then also reports as unknown.
    /// </summary>
    private static Type StringToType(string str)
    {
        Type t = Type.None;
        switch (str)
        {
            case "Plant0":
                t = Type.Plant0;
                break;

            case "Plant1":
                t = Type.Plant1;
                break;

            case "Plant2":
                t = Type.Plant2;
                break;

            case "Plant3":
                t = Type.Plant3;
                break;

            case "Plant4":
                t = Type.Plant4;
                break;

            case "Plant5":
                t = Type.Plant5;
                break;

            case "Tree0":
                t = Type.Tree0;
                break;

            case "Tree1":
                t = Type.Tree1;
                break;

            case "Tree2":
                t = Type.Tree2;
                break;

            case "Tree3":
                t = Type.Tree3;
                break;

            case "Mushroom0":
                t = Type.Mushroom0;
                break;

            case "Mushroom1":
                t = Type.Mushroom1;
                break;

            case "Mushroom2":
                t = Type.Mushroom2;
                break;

            case "Rock0":
                t = Type.Rock0;
                break;

            case "Rock1":
                t = Type.Rock1;
                break;

            case "Bush0":
                t = Type.Bush0;
                break;

            case "Bush1":
                t = Type.Bush1;
                break;

            case "Flower0":
                t = Type.Flower0;
                break;

            case "Flower1":
                t = Type.Flower1;
                break;

            // Both strings give the same type, so either name in a level file loads the dino
            // skeleton; GetXml itself only ever writes DinoSkeleton0.
            case "Dinosaur0":
            case "DinoSkeleton0":
                t = Type.DinoSkeleton0;
                break;

            default:
                Debug.Log("Unknown decorator type");
                break;
        }
        return t;
    }
}
