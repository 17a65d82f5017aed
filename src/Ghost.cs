using UnityEngine;

/// <summary>
/// The ghost of episode 2: it appears where it is deployed and goes after the hero.
/// </summary>
public class Ghost : MonoBehaviour
{
    public float Speed = 10f;

    private Transform TargetT;

    public void Deploy(Vector3 pos, Transform heroT)
    {
        transform.position = pos;
        TargetT = heroT;
    }

    void Update()
    {
        if (TargetT != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, TargetT.position, Speed * Time.deltaTime);
        }
    }
}
