using UnityEngine;

/// <summary>
/// Base of the objects that pools hand out; ReturnToPool gives the object back to the pool that made
/// it.
/// </summary>
public class PoolableObject : MonoBehaviour
{
    [System.NonSerialized]
    public ObjectPool MyPool;

    protected Transform MyTransform;

    public virtual void OnEnable()
    {
        MyTransform = transform;
    }

    public virtual void OnDisable()
    {
    }

    public void ReturnToPool()
    {
        MyPool.ReturnObject(gameObject);
    }
}
