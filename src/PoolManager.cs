/*
 * Looks up the pool for a PoolType in PoolList and hands objects out of that pool or back into it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one pool per type.
/// </summary>
public class PoolManager : MonoBehaviour
{
    private static PoolManager _Instance = null;

    public List<ObjectPool> PoolList = new List<ObjectPool>();

    public static PoolManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (PoolManager)FindObjectOfType(typeof(PoolManager));
            }
            return _Instance;
        }
    }

    ObjectPool GetPool(ObjectPool.PoolType type)
    {
        // Takes the first pool whose Type matches; with no match, pool is null and the next line
        // throws NullReferenceException.
        ObjectPool pool = PoolList.Find(p => p.Type == type);
        // Set on every lookup, so each pool used has this object's transform as its RootT.
        pool.RootT = transform;
        return pool;
    }

    public GameObject FindInActiveObjectOfType(ObjectPool.PoolType type)
    {
        return GetPool(type).GetObject();
    }

    public void ReturnObjectToPool(ObjectPool.PoolType type, GameObject go)
    {
        GetPool(type).ReturnObject(go);
    }
}
