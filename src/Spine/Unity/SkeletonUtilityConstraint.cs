/*
 * Base for constraints that register with the nearest SkeletonUtility on this object or its
 * parents while enabled, and unregister when disabled, so DoUpdate can be called on each
 * registered one.
 */
using UnityEngine;
namespace Spine.Unity {
	[RequireComponent(typeof(SkeletonUtilityBone))]
	// Base class for SkeletonUtility constraints.
	[ExecuteInEditMode]
	abstract public class SkeletonUtilityConstraint : MonoBehaviour {
		protected SkeletonUtilityBone utilBone;
		protected SkeletonUtility skeletonUtility;

		abstract public void DoUpdate ();

		// Unity Lifecycle
		protected virtual void OnEnable () {
			utilBone = GetComponent<SkeletonUtilityBone>();
			// If there is no SkeletonUtility on this object or above it, this is null and the
			// register call throws.
			skeletonUtility = transform.GetComponentInParent<SkeletonUtility>();
			skeletonUtility.RegisterConstraint(this);
		}

		protected virtual void OnDisable () {
			skeletonUtility.UnregisterConstraint(this);
		}
	}
}
