using UnityEngine;

/// <summary>
/// Class to communicate with tutorial component
/// </summary>
public class TutorialPackage : MonoBehaviour 
{

	public Tutorial.ID TutorialID = Tutorial.ID.Invalid;
	public Transform CharacterPosT;
	public Transform GesturePosT;

	[HideInInspector]
	public bool NoHandGesture;

	/// <summary>
	/// Touching the player starts the lesson; the Tutorial decides whether it actually plays.
	/// </summary>
	void OnTriggerEnter2D (Collider2D collider)
	{
		if(collider.tag == "Player") {
			Tutorial.Instance.TryToPlay(this);
		}
	}
}
