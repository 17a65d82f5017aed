/*
 * Shows a mission's result and text. Every star group is hidden on enable, and SetStar reveals one
 * group, showing only the child whose number equals starType.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionResultScreen : MonoBehaviour {

	public List<Transform> StarGroupLst = new List<Transform>();
	public Text MissionText;

	void Awake(){
	}

	void OnEnable(){
		ResetAllStars ();
	}

	public void SetStar(int starId, int starType)
	{
		StarGroupLst [starId].gameObject.SetActive(true);

		// Only star1 and star2 are toggled, so any other starType leaves the group visible with
		// both hidden.
		for(int iter = 1; iter <=2; iter++){
			StarGroupLst[starId].Find("star"+iter).gameObject.SetActive(iter == starType);
		}
	}

	public void SetText(Mission m)
	{
		MissionText.text = string.Format(MissionManager.Instance.MissionCompletionString(m.ID),m.TargetValue);
	}

	public void ResetAllStars()
	{
		foreach(Transform star in StarGroupLst){
			star.gameObject.SetActive (false);
		}
	}
}
