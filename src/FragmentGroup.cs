/*
 * Breaks a pooled group of child pieces apart and returns it to the pool four seconds later. On
 * first enable the children and their local positions are recorded, so each Scatter can restore
 * every piece before launching it again; Scatter relies on that first OnEnable having run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FragmentGroup : PoolableObject {

	// Fragment list
	bool IsDataInitialized = false;
	List<Transform> FragmentsTList 				= new List<Transform>();
	List<Vector3> LocalPositionList				= new List<Vector3>();

	public override void OnEnable()
	{
		base.OnEnable();

		if( false == IsDataInitialized )
		{
			foreach( Transform fT in transform )
			{
				FragmentsTList.Add(fT);
				LocalPositionList.Add(fT.localPosition);
			}

			IsDataInitialized = true;
		}
	}

	// xScale and yScale is world scale
	public void Scatter(float xScale, float yScale)
	{
		// n grows by 2 per piece, so the horizontal range moves right: piece 0 gets x in [-1,0],
		// piece 1 in [1,2], piece 2 in [3,4]; with y in [0,4] and normalising, later pieces fly
		// flatter to the right, each with impulse 40.
		float n = -1f;

		transform.localScale = new Vector3( xScale, yScale, transform.localScale.z);

		for( int i = 0 ; i < FragmentsTList.Count ; i++ )
		{
			Transform fT		= FragmentsTList[i];
			Rigidbody2D RB	= fT.GetComponent<Rigidbody2D>();
			fT.localPosition			= new Vector3(LocalPositionList[i].x, LocalPositionList[i].y, LocalPositionList[i].z);
			fT.localRotation	= Quaternion.Euler(Vector3.zero);

			// Activate rigidbody properties
			RB.bodyType = RigidbodyType2D.Dynamic;
			RB.gravityScale = 10f;
			RB.velocity = Vector2.zero;

			RB.AddForce( new Vector2(Random.Range(n,n+1f), Random.Range(0f, 4f)).normalized * 40f, ForceMode2D.Impulse );
			RB.AddTorque(Random.Range(-10f, 15f), ForceMode2D.Impulse);

			// Update n
			n += 2f;
		}

		WWisePlayer.Instance.PostSoundEvent(gameObject, "Shambu_Destruction", false);

		// Set timer for deactivation
		StartCoroutine(DisappearAfter(4f));
	}

	IEnumerator DisappearAfter( float delay )
	{
		yield return new WaitForSeconds(delay);

		foreach( Transform fT in FragmentsTList )
		{
			// Spin is cleared only here, since Scatter resets linear velocity but not angular
			// velocity.
			fT.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			fT.GetComponent<Rigidbody2D>().angularVelocity = 0f;
		}

		ReturnToPool();	// Just hide it. We don't have to control the fragment manually
	}
}
