/*
 * Cancel asks InGameUIManager to hide the GPS screen.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GPS screen.
/// </summary>


public class GPSScreen : MonoBehaviour {

	public void Display()
	{
	}

	public void Cancel()
	{
		InGameUIManager.Instance.TurnGPSScreen (false);
	}

}
