using UnityEngine;

/// <summary>
/// An object hung on chains: its chain pivots and the object attached to them. Its bodies hang still
/// until it is activated.
/// </summary>
public class HangingGroup : MonoBehaviour
{
    private GameObject AttachTarget;
    private GameObject[] ChainPivotArray = new GameObject[0];
    private bool IsProcessed = false;

    public void SetAttachTarget(GameObject target)
    {
        AttachTarget = target;
    }

    public void SetChainPivotArray(GameObject[] chainPivots)
    {
        ChainPivotArray = chainPivots;
    }

    public void FinishProcessing()
    {
        IsProcessed = true;
    }

    /// <summary>
    /// Once processed, the chain links and the attached object become dynamic bodies.
    /// </summary>
    public void Activate()
    {
        if (!IsProcessed)
            return;

        foreach (GameObject pivot in ChainPivotArray)
        {
            foreach (Transform linkT in pivot.transform)
            {
                Rigidbody2D linkRB = linkT.GetComponent<Rigidbody2D>();
                if (linkRB != null)
                    linkRB.bodyType = RigidbodyType2D.Dynamic;
            }
        }
        if (AttachTarget != null)
            AttachTarget.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
    }
}
