/*
 * Each frame, every registered object whose x lies left of the camera's MinX adds the frame time
 * to its own Timer. Once the Timer reaches Delay, the object goes back to its pool through
 * PoolManager and its entry is dropped. RemoveObject drops entries without pooling, so an object
 * that other code takes back is not returned a second time by its timer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends registered objects back to their pools once the camera has left them behind for their
/// delay.
/// </summary>
public class GenericObjectCleaner : MonoBehaviour
{
    public class ObjectPoolInfo
    {
        public GameObject Obj;
        public ObjectPool.PoolType Type;
        public float Delay;
        /// <summary>
        /// Starts at 0 and nothing here resets it, so time spent left of the view adds up across
        /// trips back into view.
        /// </summary>
        public float Timer;

        public ObjectPoolInfo(GameObject obj, ObjectPool.PoolType type, float delay)
        {
            Obj = obj;
            Type = type;
            Delay = delay;
        }
    }

    private static GenericObjectCleaner _Instance = null;

    private List<ObjectPoolInfo> PoolInfoList = new List<ObjectPoolInfo>();

    public static GenericObjectCleaner Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (GenericObjectCleaner)FindObjectOfType(typeof(GenericObjectCleaner));
            }
            return _Instance;
        }
    }

    public void AddPoolInfo(ObjectPoolInfo info)
    {
        PoolInfoList.Add(info);
    }

    public void RemoveObject(GameObject obj)
    {
        PoolInfoList.RemoveAll(info => info.Obj == obj);
    }

    void Update()
    {
        float minX = MainCameraScript.Instance.MinX;
        // Runs backwards so that RemoveAt leaves the indexes still to visit unchanged.
        for (int i = PoolInfoList.Count - 1; i >= 0; i--)
        {
            ObjectPoolInfo info = PoolInfoList[i];
            // The time counts only while the object lies left of the view.
            if (info.Obj.transform.position.x < minX)
            {
                info.Timer += Time.deltaTime;
                if (info.Timer >= info.Delay)
                {
                    PoolManager.Instance.ReturnObjectToPool(info.Type, info.Obj);
                    PoolInfoList.RemoveAt(i);
                }
            }
        }
    }
}
