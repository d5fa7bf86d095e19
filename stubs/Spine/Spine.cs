// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton animation only records what was
// asked (the skin, the animation set on each track). The skeletons are blank, so an animation has
// no length: a non-looping one completes on the first update after it is set (Complete is raised
// then, as the runtime does at an animation's end); a looping one plays on.
using System.Collections.Generic;
using UnityEngine.UI;

namespace Spine
{
    /// <summary>An animation of the skeleton, named as asked.</summary>
    public partial class Animation
    {
        public Animation(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>One animation playing on a track.</summary>
    public partial class TrackEntry
    {
        internal bool completed;

        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }

        public override string ToString() => Animation?.Name;
    }

    /// <summary>The animations playing on each track.</summary>
    public partial class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public event TrackEntryDelegate Complete;

        /// <summary>Plays the animation on the track from its start, replacing what played there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        internal IEnumerable<TrackEntry> Tracks => tracks.Values;

        /// <summary>Advances the tracks: an animation that has not looped yet reaches its end.</summary>
        public void Update(float delta)
        {
            foreach (var entry in new List<TrackEntry>(tracks.Values))
            {
                if (entry.Loop || entry.completed) continue;
                entry.completed = true;
                Complete?.Invoke(entry);
            }
        }
    }

    public partial class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>The skeleton's pose; here only its skin.</summary>
    public partial class Skeleton
    {
        public Skin Skin { get; set; }

        public void SetSkin(string skinName) => Skin = new Skin(skinName);
    }
}

namespace Spine.Unity
{
    /// <summary>A skeleton animation drawn in the UI; its state advances each frame while active.</summary>
    public partial class SkeletonGraphic : MaskableGraphic
    {
        public Skeleton Skeleton { get; private set; } = new Skeleton();
        public AnimationState AnimationState { get; private set; } = new AnimationState();

        public virtual void Update()
        {
            AnimationState.Update(UnityEngine.Time.deltaTime);
        }

        /// <summary>A copy starts from the same skin and animations, with a state of its own.</summary>
        internal override void CopyTo(UnityEngine.Component other)
        {
            base.CopyTo(other);
            var copy = (SkeletonGraphic)other;
            copy.Skeleton = new Skeleton { Skin = Skeleton.Skin };
            copy.AnimationState = new AnimationState();
            foreach (var entry in AnimationState.Tracks)
            {
                copy.AnimationState.SetAnimation(entry.TrackIndex, entry.Animation.Name, entry.Loop);
            }
        }
    }
}
