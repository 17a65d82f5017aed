using UnityEngine;

/// <summary>
/// Holds no behaviour; Start is empty.
/// </summary>
public class SecondaryTapTurorial : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
		
	}
	
}
