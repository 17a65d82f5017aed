using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies of one prefab. An inactive copy is free; a new copy is made when every copy is out.
/// </summary>
[System.Serializable]
public class ObjectPool
{
    public enum PoolType
    {
        None,
        Env_Coin,
        Env_Coin_Region,
        Env_Coin_Explosion,
        Decor_Plant0,
        Decor_Plant1,
        Decor_Plant2,
        Decor_Plant3,
        Decor_Plant4,
        Decor_Plant5,
        Decor_Tree0,
        Decor_Tree1,
        Decor_Tree2,
        Decor_Tree3,
        Decor_Mushroom0,
        Decor_Mushroom1,
        Decor_Mushroom2,
        Decor_Rock0,
        Decor_Rock1,
        Decor_Bush0,
        Decor_Bush1,
        Decor_Flower0,
        Decor_Flower1,
        Decor_DinoSkeleton0,
        Enemy,
        Enemy_Cave_Fly,
        Enemy_Cave_Still,
        Enemy_Land_Still,
        Fragment_Crate,
        Fragment_Plank,
        Fragment_Trunk,
        PFX_LS_EnemyKill,
        MissionNotif,
        Tutorial_Package,
        Tutorial_Group,
        Terrain_Section,
        Terrain_CP,
        CameraTarget,
        HeroStopPoint
    }

    public PoolType Type;
    public GameObject Prefab;

    /// <summary>
    /// Free copies are kept under this root.
    /// </summary>
    [HideInInspector]
    public Transform RootT;

    private List<GameObject> ObjectList = new List<GameObject>();

    /// <summary>
    /// Hands out an inactive copy, activated.
    /// </summary>
    public GameObject GetObject()
    {
        GameObject go = ObjectList.Find(o => o != null && !o.activeSelf);
        if (go == null)
        {
            go = Object.Instantiate(Prefab, RootT);
            ObjectList.Add(go);
            PoolableObject poolable = go.GetComponent<PoolableObject>();
            if (poolable != null)
                poolable.MyPool = this;
        }
        go.SetActive(true);
        return go;
    }

    public void ReturnObject(GameObject go)
    {
        go.SetActive(false);
        go.transform.parent = RootT;
    }
}
