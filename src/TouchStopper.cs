/*
 * Tells the GameManager each time a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class TouchStopper : MonoBehaviour
{
	void OnTriggerEnter2D( Collider2D collider )
	{
		if( collider.tag == "Player" )
		{
			GameManager.Instance.NotifyTouchStopperActivated();
		}
	}
}
