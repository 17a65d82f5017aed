using UnityEngine;

/// <summary>
/// The fixed top of a chain; its links are its children.
/// </summary>
public class ChainPivot : MonoBehaviour
{
    /// <summary>
    /// The link leaves the chain, and the tutorial hears that this pivot's chain broke.
    /// </summary>
    public void DetachChainLink(Rigidbody2D linkRB)
    {
        linkRB.transform.parent = transform.parent;
        Tutorial.Instance.NotifyChainBreak(gameObject);
    }
}
