// Stand-in for the Spine runtime (spine-unity): the components the game's scripts use. Not the real
// runtime: nothing is drawn, and the state only keeps time.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1f;

        private Spine.AnimationState _State;
        public Spine.AnimationState state
        {
            get
            {
                if (_State == null)
                    _State = new Spine.AnimationState();
                return _State;
            }
        }

        void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }

    /// <summary>
    /// Editor drop-down of the animation names; here it only marks the field.
    /// </summary>
    public class SpineAnimation : SpineAttributeBase
    {
    }

    public class SkeletonUtility : MonoBehaviour
    {
        public List<SkeletonUtilityConstraint> constraints = new List<SkeletonUtilityConstraint>();

        public void RegisterConstraint(SkeletonUtilityConstraint constraint)
        {
            constraints.Add(constraint);
        }

        public void UnregisterConstraint(SkeletonUtilityConstraint constraint)
        {
            constraints.Remove(constraint);
        }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
    }
}
