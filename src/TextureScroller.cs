/*
 * Scrolls the renderer's main texture horizontally at a rate tied to the camera speed.
 */
using UnityEngine;
using System.Collections;

public class TextureScroller : MonoBehaviour {

	GameManager MyGameManager;

	Material RendererMat;
	public float ScrollFactor = 1.18f;

	// Use this for initialization
	void Awake () {
		// Gets this renderer's own material instance.
		RendererMat = GetComponent<MeshRenderer>().material;
		MyGameManager = GameManager.Instance;
	}
	
	void OnEnable() { 
		// The coroutine restarts from offset 0 on every enable.
		StartCoroutine(ScrollTexture());
	}
	
	void OnDisable() { 
		StopAllCoroutines();
	}
	
	IEnumerator ScrollTexture(){
		float offset = 0f;
		while(true) {
			RendererMat.SetTextureOffset("_MainTex", new Vector2(offset,0f));
			// A negative camera speed is clamped to 0, so the texture never scrolls backwards. For
			// example, a CameraSpeed of 5 adds 1.18 × 0.05 = 0.059 per frame.
			offset += ScrollFactor * Mathf.Max(0f, MyGameManager.CameraSpeed*0.01f);
			// Subtracting 1 keeps the offset in (0,1] without losing the overshoot.
			if(offset > 1f) {
				offset = offset - 1;
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
