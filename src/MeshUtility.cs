using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the quad segments of the terrain, from one pool per group name.
/// </summary>
public class MeshUtility : MonoBehaviour
{
    private static MeshUtility _Instance = null;

    private Dictionary<string, ObjectPool> PoolDict;

    public static MeshUtility Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (MeshUtility)FindObjectOfType(typeof(MeshUtility));
            }
            return _Instance;
        }
    }

    public void Initialize()
    {
        if (PoolDict == null)
            PoolDict = new Dictionary<string, ObjectPool>();
    }

    ObjectPool GetPool(string group)
    {
        Initialize();
        ObjectPool pool;
        if (!PoolDict.TryGetValue(group, out pool))
        {
            // The group's prefab: an inactive quad holder kept under this object.
            GameObject prefab = new GameObject(group, typeof(MeshFilter), typeof(MeshRenderer), typeof(PoolableObject));
            prefab.SetActive(false);
            prefab.transform.parent = transform;
            pool = new ObjectPool { Prefab = prefab, RootT = transform };
            PoolDict[group] = pool;
        }
        return pool;
    }

    /// <summary>
    /// A quad from p0 to p3 (bottom left, top left, top right, bottom right) at depth z, in world
    /// space, under parentRoot.
    /// </summary>
    public static GameObject CreateMesh(Vector2 p0, Vector2 uv0, Vector2 p1, Vector2 uv1, Vector2 p2, Vector2 uv2, Vector2 p3, Vector2 uv3, string materialName, string tag, string group, GameObject parentRoot, float z)
    {
        GameObject go = Instance.GetPool(group).GetObject();
        go.tag = tag;
        go.transform.parent = parentRoot.transform;
        go.transform.position = Vector3.zero;
        go.transform.rotation = Quaternion.identity;

        Mesh mesh = go.GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        mesh.vertices = new Vector3[] { new Vector3(p0.x, p0.y, z), new Vector3(p1.x, p1.y, z), new Vector3(p2.x, p2.y, z), new Vector3(p3.x, p3.y, z) };
        mesh.uv = new Vector2[] { uv0, uv1, uv2, uv3 };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        mesh.RecalculateBounds();

        go.GetComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>(materialName);
        return go;
    }
}
