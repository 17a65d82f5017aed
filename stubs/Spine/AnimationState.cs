// Stand-in for the Spine runtime (spine-csharp): animation state and track entries. Not the real
// runtime: there are no skeletons or bones, and every animation lasts one second.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;

        public Animation(string name)
        {
            this.name = name;
        }
    }

    public class TrackEntry
    {
        public Animation Animation;
        public bool Loop;
        public float TrackTime;
        internal bool IsComplete;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        /// <summary>
        /// Raised when an animation reaches its end, and at the end of each loop of a looping one.
        /// </summary>
        public event TrackEntryDelegate Complete;

        public const float AnimationDuration = 1f;

        private Dictionary<int, TrackEntry> Tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { Animation = new Animation(animationName), Loop = loop };
            Tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            Tracks.TryGetValue(trackIndex, out entry);
            return entry;
        }

        public void Update(float delta)
        {
            foreach (TrackEntry entry in new List<TrackEntry>(Tracks.Values))
            {
                if (entry.IsComplete)
                    continue;

                entry.TrackTime += delta;
                if (entry.TrackTime >= AnimationDuration)
                {
                    if (entry.Loop)
                        entry.TrackTime -= AnimationDuration;
                    else
                        entry.IsComplete = true;

                    if (Complete != null)
                        Complete(entry);
                }
            }
        }
    }
}
