/*
 * Holds a minimum and maximum angle limit set per object.
 */
using UnityEngine;

public class FixedPivotLimits : MonoBehaviour {

	public float MinAngleLimit;
	public float MaxAngleLimit;
}
