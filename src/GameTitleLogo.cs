using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sets up the logo's hanging group, then gives it a random sideways push so it swings on its
/// chain.
/// </summary>
public class GameTitleLogo : MonoBehaviour {

	public Transform HangingGroupT;
	Rigidbody2D RB;

	public float MinForceInterval	= 0.1f;
	public float MaxForceInterval	= 1f;
	public float MinForce			= 1f;
	public float MaxForce			= 10f;

	// Use this for initialization
	void Start () {

		// Start process hanging group
		StartCoroutine(ProcessHangingGroup());

	}

	IEnumerator ProcessHangingGroup()
	{
		List<GameObject> chainPivotList = new List<GameObject>();

		// Store the local variable for late processing because destructor component will self-destruct the hierarchy (i.e., we need avoid the case, HangingGroup.Transform becomes null
		Transform TT = HangingGroupT;
		
		// Need one delay..
		yield return new WaitForSeconds(0.5f);

		// Execute
		{
			HangingGroup HG = TT.GetComponent<HangingGroup>();
			
			// Reset chainPivotList before vital sub-children iterating
			chainPivotList.Clear();
			
			// Find chainPivot -> object's pos should be updated !!
			foreach( Transform childT in TT )
			{
				// Children that are attachable keep their Z. Every other child is moved to the
				// pivot depth.
				bool moveToPivotZ = true;
				
				// Here we have to find the seed (the thing that will penetrate the whole hierarchy)
				if( childT.tag == "ChainPivot" )
				{
					chainPivotList.Add(childT.gameObject);
				}
				
				// Get ChainAttachable
				if( childT.GetComponent<ChainAttachable>() != null )
				{
					// Add
					HG.SetAttachTarget(childT.gameObject);
					
					// Deactivate the chain pivot movement check
					moveToPivotZ = false;
				}
				
				// Adjust the Z coordinate of 'this child' -> should be min Z
				if( moveToPivotZ == true )
				{
					childT.position = new Vector3(childT.position.x, childT.position.y, HelperData.PivotZ);
				}
			} // end foreach loop (for HangingGroup children-set)
			
			
			// If at least one chain pivot exists
			if( chainPivotList.Count > 0 )
			{
				HG.SetChainPivotArray( chainPivotList.ToArray() );
			}
			
			// Call this final one to let HangingGroup component work with some exceptional (unprocessed (i.e., not chain pivot, not attachable)) children
			HG.FinishProcessing();

			HG.Activate();
		}

		// Need one delay..
		yield return new WaitForSeconds(0.2f);

		// Find rigidbody component
		RB = HangingGroupT.Find("attachment").GetComponent<Rigidbody2D>();
		// Frees the attachment only after the group has been activated and 0.2 s has passed.
		RB.constraints = RigidbodyConstraints2D.None;

		// Need one delay..
		yield return new WaitForSeconds(1f);

		// Rigidbody, collider revert
		RB.drag = 0f;
		RB.angularDrag = 0f;
		// After another second, drag is removed and a push between MinForce and MaxForce is
		// applied along x.
		RB.AddForce( new Vector2( Random.Range(MinForce, MaxForce) , 0f) , ForceMode2D.Impulse );

		// Needs at least one ChainPivot child, otherwise indexing chainPivotList[0] throws.
		foreach( Transform chainPivotT in chainPivotList[0].transform )
		{
			Rigidbody2D linkRB = chainPivotT.GetComponent<Rigidbody2D>();
			linkRB.drag = 0f;
			linkRB.angularDrag = 0f;
		}

	}
}
