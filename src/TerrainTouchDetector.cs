/*
 * Tells the parent ChainAttachable when this trigger first meets the main terrain.
 */
using UnityEngine;

public class TerrainTouchDetector : MonoBehaviour {

	public ChainAttachable ParentScript;

	void OnTriggerEnter2D (Collider2D collider) {
		if(collider.tag == "TerrainMainSection") {
			ParentScript.NotifyTerrainTouch();
		}
	}

}
