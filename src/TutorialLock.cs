using UnityEngine;

/// <summary>
/// Marks an object as locked until the matching tutorial and step unlock it; step -1 pairs with
/// single tutorials.
/// </summary>
public class TutorialLock : MonoBehaviour {

	public Tutorial.ID LockId;
	public int Step = -1;
}
