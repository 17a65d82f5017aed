using UnityEngine;

/// <summary>
/// Marks an object as locked until the matching tutorial and step unlock it; step -1 pairs with
/// single tutorials.
/// </summary>
public class TutorialLock : MonoBehaviour {

	public Tutorial.ID LockId;
	public int Step = -1;

	void Start () {
		// Registers with the tutorial, which removes this lock when its lesson and step play.
		Tutorial.Instance.AddLockIdObjectPair(gameObject, LockId, Step);
	}
}
