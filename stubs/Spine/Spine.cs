// Stand-in for the Spine runtime (Spine and Spine.Unity): no skeletal renderer here; an
// animation state keeps the current animation of each track.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class Animation
    {
        public readonly string name;

        public Animation(string name) => this.name = name;
    }

    public class ExposedList<T> : List<T> { }

    public class SkeletonData
    {
        public ExposedList<Animation> animations = new ExposedList<Animation>();
    }

    public class Skeleton
    {
        public SkeletonData data;
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
    }

    public class AnimationState
    {
        readonly SkeletonData data;
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public AnimationState(SkeletonData data) => this.data = data;

        /// <summary>
        /// The loop flag is ignored and nothing advances, whereas in Spine the entry keeps the flag
        /// and plays over time.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = data.animations.FirstOrDefault(a => a.name == animationName) ?? throw new ArgumentException("Animation not found: " + animationName);
            return tracks[trackIndex] = new TrackEntry { Animation = animation };
        }

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var entry) ? entry : null;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        public Skeleton skeleton;
        public AnimationState AnimationState;
    }
}
