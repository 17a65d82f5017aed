/*
 * Shows an energy bar and countdown while energy regains. Display starts a per-frame coroutine
 * that polls GameDataManager for the remaining time. When that time reaches zero, the screen asks
 * InGameUIManager to close it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnergyRegainScreen : MonoBehaviour {

    public Image EnergyBarFillImage;
    public Text TimeLeftText;

	public void Display()
	{
        StartCoroutine(Refresh());
	}

    IEnumerator Refresh()
    {
        float totalTime = GameDataManager.Instance.TotalEnergyRegainTime;
        float timeLeft = GameDataManager.Instance.EnergyRegainTimeLeft;
		
		while(timeLeft > 0f) {
            timeLeft = GameDataManager.Instance.EnergyRegainTimeLeft;
            // The fill grows as time runs down; e.g. a total of 600 with 150 left gives 1 - 0.25 =
            // 0.75.
            EnergyBarFillImage.fillAmount = 1f - (timeLeft / totalTime);
            TimeLeftText.text = "Time left : " + Utils.FormatTime((int)timeLeft);
            yield return null;
        }
		Cancel ();
    }

	public void Cancel()
	{
		InGameUIManager.Instance.TurnEnergyRegainScreen (false);
	}

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
