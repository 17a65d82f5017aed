/*
 * Kills an Enemy-tagged collider only while the parent's Rigidbody2D moves faster than 0.01.
 */
using UnityEngine;

public class EnemyDestructor : MonoBehaviour {

	void OnTriggerEnter2D( Collider2D collider )
	{
		if( collider.tag == "Enemy" )
		{
			if( transform.parent.GetComponent<Rigidbody2D>().velocity.magnitude > 0.01f )
			{
				WWisePlayer.Instance.PostSoundEvent(collider.gameObject, "Crow_Hurt", false);
				collider.GetComponent<Enemy>().Die();
			}
		}
	}
}
