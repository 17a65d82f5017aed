/*
 * Drives an on-screen hand hint that shows either a left-to-right swipe or a looping tap animation
 * at a given point. Awake collects the child sprite frames and hides them all. PlayGesture stops
 * whatever animation is running and then starts one coroutine, so only one animation drives the
 * transform at a time. The cut swipe shows only frame 0, while the tap steps through every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HandGesture : MonoBehaviour 
{
	public enum GestureType 
	{
		Cut,
		Tap,
		Invalid
	}
	
	/// <summary>
	/// Cached transform that both coroutines move.
	/// </summary>
	Transform MyTransform;
	public Transform DottedLineT;

	List<SpriteRenderer> SRList = new List<SpriteRenderer>();
	
	// Use this for initialization
	void Awake () {
		MyTransform = transform;
		// Every child must be named hand_tap_0 to hand_tap_(n-1), so that list index i holds frame
		// i.
		for(int i = 0; i < transform.childCount; ++i) {
			SRList.Add( transform.Find("hand_tap_" + i).GetComponent<SpriteRenderer>() );
			SRList[i].enabled = false;
		}
	}
	
	public void PlayGesture(GestureType gesture, Vector2 pos) {
		// An Invalid gesture matches no case, so it only stops the current animation.
		StopAllCoroutines();
		switch(gesture) {
		case GestureType.Cut:
			StartCoroutine(PlayCutGesture(pos));
			break;
		case GestureType.Tap:
			StartCoroutine(PlayTapGesture(pos));
			break;
		}
	}
	
	
	void OnDisable() {
		if(DottedLineT) {
			DottedLineT.gameObject.SetActive(false);
		}
		StopAllCoroutines();
	}
	
	IEnumerator PlayCutGesture(Vector2 pos)
	{
		foreach(SpriteRenderer sr in SRList) {
			sr.enabled = false;
		}
		SRList[0].enabled = true;
		if(DottedLineT) {
			DottedLineT.gameObject.SetActive(true);
			// The dotted line is placed 0.4 to the right of and 1.2 above the target point, and
			// keeps its own z.
			DottedLineT.position = new Vector3(pos.x+0.4f, pos.y+1.2f, DottedLineT.position.z);
		}
		
		float cutRange = 9f;
		// The hand starts 4.5 units left of the target, so the sweep covers 9 units centred on it.
		Vector3 leftPoint = pos - new Vector2(cutRange/2f,0f);
		leftPoint.z = MyTransform.position.z;
		MyTransform.position = leftPoint;
		Vector3 cutV = new Vector3(6f,0f,0f);
		while(true) {
			// The hand moves 0.12 units per frame, so one sweep of 9 units takes 75 frames before
			// it snaps back to the left.
			MyTransform.position += 0.02f*cutV;
			if( MyTransform.position.x > pos.x + cutRange/2f ) {
				MyTransform.position = leftPoint;
			}
			yield return null;
		}
	}
	
	IEnumerator PlayTapGesture(Vector2 pos) 
	{
		MyTransform.position = new Vector3(pos.x, pos.y, MyTransform.position.z);
		foreach(SpriteRenderer sr in SRList) {
			sr.enabled = false;
		}
		if(DottedLineT) {
			DottedLineT.gameObject.SetActive(false);
		}
		int idx = 0;
		while(true) {
			SRList[idx].enabled = true;	

			float t = 0f;
			// Time is summed from AvgTimeStep instead of using WaitForSeconds. WaitForSeconds runs
			// on scaled time and would stall while Tutorial.Play holds Time.timeScale at 0.
			while(t < 0.2f) {
				t += GameManager.Instance.AvgTimeStep;
				yield return null;
			}
			SRList[idx].enabled = false;
			++idx;
			// Every sprite is shown: with four frames the cycle is 0, 1, 2, 3 and then back to 0.
			if(idx == SRList.Count) {
				idx = 0;
			}	
		}
	}
}
