/*
 * Pooled banners slide down from OriginY under the camera, hold for a second, fade out and go back
 * to the pool. The static OriginY is a shared stack cursor: each banner lowers it by its height
 * plus a gap so later banners land below, and raises it again once it has faded. OnEnable caches
 * components once and resets the colour to opaque on every reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionNotification : MonoBehaviour {

	/// <summary>
	/// Negative means not yet measured; the first Deploy fills both from the camera script and the
	/// banner sprite.
	/// </summary>
	static float OriginY = -1f;
	static float NotificationH = -1f;

	public TextMesh MsgText;
	public Texture2D Icon;
	SpriteRenderer SR;
	MeshRenderer MsgTextMR;

	Transform MyTransform;

	public void SetMissionText(string msg)
	{
		if (MsgText) {
			MsgText.text = msg;
		}
	}

	public void SetMissionIcon(Texture2D icon)
	{
		if (Icon) {
		}
	}
	
	public void Deploy(string msgTxt)
	{
		if (OriginY < 0f) {
			OriginY = Camera.main.GetComponent<MainCameraScript> ().ScreenH / 2f;
			NotificationH = transform.Find ("MissionBG").GetComponent<SpriteRenderer> ().bounds.size.y;
		}

		MyTransform.parent = Camera.main.transform;

		MyTransform.localPosition = new Vector3 (6f, OriginY, MyTransform.localPosition.z);
		MyTransform.position = new Vector3 (MyTransform.position.x, MyTransform.position.y, -6f);

		SetMissionText (msgTxt);
		StartCoroutine (Launch ());
	}

	IEnumerator Launch()
	{
		float h = NotificationH + 0.2f;
		float targetY = OriginY - h;
		float scrollSpeed = 20f;

		// Reserved before sliding so a banner deployed meanwhile takes the next slot; e.g. with
		// OriginY 5 and height 1.3, this banner stops at 3.5 and the next at 2.
		OriginY -= h;

		while (MyTransform.localPosition.y > targetY) {
			MyTransform.localPosition -= new Vector3(0f,scrollSpeed * Time.deltaTime);
			yield return null;
		}
		MyTransform.localPosition = new Vector3 (MyTransform.localPosition.x, targetY, MyTransform.localPosition.z);

		yield return new WaitForSeconds (1f);

		Color startClr = new Color(1f,1f,1f,1f);
		Color endClr = new Color(1f,1f,1f,0f);
		float fadeDur = 1f;

		float t = fadeDur;
		while (t > 0f) {
			// t falls from fadeDur to 0, so alpha drops linearly from 1 to 0 over one second.
			SR.color = Color.Lerp(endClr,startClr,t/fadeDur);
			MsgTextMR.material.color = SR.color;
			t -= Time.deltaTime;
			yield return null;
		}

		PoolManager.Instance.ReturnObjectToPool (ObjectPool.PoolType.MissionNotif, gameObject);

		OriginY += h;
	}

	void OnEnable()
	{
		if (SR == null) {
			SR = transform.Find ("MissionBG").GetComponent<SpriteRenderer> ();
			MyTransform = transform;
			MyTransform.parent = Camera.main.transform;

			MsgTextMR = MsgText.GetComponent<MeshRenderer>();
			MsgText.GetComponent<Renderer> ().sortingLayerName = SR.sortingLayerName;
		}
		
		SR.color = new Color (1f, 1f, 1f, 1f);
		MsgTextMR.material.color = SR.color;
	}

	void OnDisable()
	{
		StopAllCoroutines ();
	}

}
