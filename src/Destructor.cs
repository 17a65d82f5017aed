using UnityEngine;

/// <summary>
/// Boundary trigger. Chain links are torn loose, wooden objects break into fragments, coins are
/// removed, and anything else is simply deactivated. Terrain, gap fill, the player and the shield
/// are ignored.
/// </summary>
public class Destructor : MonoBehaviour {

	Transform MyTransform;

	// Use this for initialization
	void Start () {
		MyTransform = transform;
	}

	void OnTriggerEnter2D( Collider2D collider )
	{
		if( collider.gameObject.tag != "TerrainMainSection" &&
		    collider.gameObject.tag != "Player" &&
		    collider.gameObject.tag != "terrain_gap_fill" &&
		    collider.gameObject.tag != "Shield" )
		{
			if( collider.gameObject.tag == "ChainLink0" ||
			    collider.gameObject.tag == "ChainLink1" ||
			    collider.gameObject.tag == "ChainLink2" )
			{
				// The hinge check makes sure each link is detached and pushed only once.
				if( collider.gameObject.GetComponent<HingeJoint2D>().enabled == true )
				{
					collider.gameObject.GetComponent<HingeJoint2D>().enabled = false;

					// Detach self from associatedChainPivot
					Rigidbody2D ARB = collider.gameObject.GetComponent<Rigidbody2D>();
					ChainPivot CP = collider.transform.parent.GetComponent<ChainPivot>();
					if( CP != null )
						CP.DetachChainLink(ARB);

					// Apply force
					Vector2 D = (collider.transform.position - MyTransform.position).normalized;
					// Pushes the link away from the boundary with an impulse of 120 plus a fixed
					// push of 5 to the right.
					ARB.AddForce( D * 120f + new Vector2(5f, 0f) , ForceMode2D.Impulse );
					ARB.AddTorque(Random.Range(-10f, 30f), ForceMode2D.Impulse);
				}
			}
			else
			{
				GameObject fragmentGroupObj = null;
				
				bool doDeactivateReq = true;
				
				// Determine the game object's tag that will penetrate into the terminator
				switch( collider.gameObject.tag )
				{
				case "Crate":
					{
						fragmentGroupObj = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Fragment_Crate);
						fragmentGroupObj.GetComponent<FragmentGroup>().Scatter(1f, 1f);
					}
					break;
				case "Plank":
					{
						fragmentGroupObj = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Fragment_Plank);
						// Plank fragments are stretched by the plank's x scale divided by 4.7, so
						// a plank scaled 9.4 gives fragments at 2x.
						fragmentGroupObj.GetComponent<FragmentGroup>().Scatter(collider.transform.localScale.x/4.7f, 1f);
					}
					break;
				case "Trunk":
					{
						fragmentGroupObj = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Fragment_Trunk);
						fragmentGroupObj.GetComponent<FragmentGroup>().Scatter(1f, 1f);
					}
					break;
				case "Coin":
					{
						// The coin still counts toward the collected total, but not toward the
						// mission.
						collider.GetComponent<Coin>().Remove(true);

						// ! You'll wonder why we don't need to hide the collider object here
						// Just because we do not want to update mission just to be trolled by such a game mechanism. Just assume that user will never get this position again, so we can simply remove the object
						
						// Reset this flag because coin's own destroyer mechanism already deactivates the coin game object itself..
						doDeactivateReq = false;
						
						// Just update game manager only
						GameManager.Instance.UpdateCoinCollectCount(1);
					}
					break;
				}
				
				if( fragmentGroupObj != null )
				{
					// Fragments are placed at the broken object's pose after Scatter has already
					// applied the impulses.
					fragmentGroupObj.transform.position = collider.transform.position;
					fragmentGroupObj.transform.rotation = collider.transform.rotation;
				}
				
				// Disable
				if( doDeactivateReq == true )
				{
					// Do not use ReturnToPool() because this ObjectTerminator itself is a part of prefab object.
					collider.gameObject.SetActive(false);
				}
			}
		}
	}
}
