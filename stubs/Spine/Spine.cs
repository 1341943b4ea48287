// Stand-in for the Spine runtime (SkeletonAnimation, SkeletonAnimator, Skeleton, AnimationState): records the skin and the animations set on each track.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skin
    {
        public Skin(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class Skeleton
    {
        public Skin Skin { get; private set; }
        /// <summary>
        /// Any name is accepted and makes a new Skin here, while Spine's SetSkin(string) throws
        /// ArgumentException for a skin the skeleton data lacks.
        /// </summary>
        public void SetSkin(string skinName) { Skin = new Skin(skinName); }
    }

    public class Animation
    {
        public Animation(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public float Delay { get; internal set; }
        public float TrackTime { get; internal set; }
    }

    // No skeleton data here: a one-shot animation counts as one second long, after which a queued one starts.
    public class AnimationState
    {
        public const float AnimationDuration = 1f;
        readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        readonly Dictionary<int, List<TrackEntry>> queued = new Dictionary<int, List<TrackEntry>>();

        public TrackEntry GetCurrent(int trackIndex) { TrackEntry e; return current.TryGetValue(trackIndex, out e) ? e : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any animation name is taken here with nothing to look it up in, while Spine throws
            // ArgumentException for a name its skeleton data lacks.
            var e = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            current[trackIndex] = e;
            Queue(trackIndex).Clear();
            return e;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            if (GetCurrent(trackIndex) == null) { var first = SetAnimation(trackIndex, animationName, loop); first.Delay = delay; return first; }
            var e = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop, Delay = delay };
            Queue(trackIndex).Add(e);
            return e;
        }

        List<TrackEntry> Queue(int trackIndex)
        {
            List<TrackEntry> q;
            if (!queued.TryGetValue(trackIndex, out q)) queued[trackIndex] = q = new List<TrackEntry>();
            return q;
        }

        public void Update(float delta)
        {
            foreach (var track in new List<int>(current.Keys))
            {
                var e = current[track];
                e.TrackTime += delta;
                var q = Queue(track);
                if (q.Count == 0) continue;
                // Loop plays no part here, whereas in Spine the real clip duration and looping
                // decide when a zero or negative delay is reached.
                float startAt = q[0].Delay > 0f ? q[0].Delay : AnimationDuration + q[0].Delay;
                if (e.TrackTime < startAt) continue;
                current[track] = q[0];
                q.RemoveAt(0);
            }
        }
    }
}

public class SkeletonRenderer : MonoBehaviour
{
    Spine.Skeleton _skeleton;
    int _ownerId;

    public Spine.Skeleton skeleton { get { Ensure(); return _skeleton; } }
    public Spine.Skeleton Skeleton { get { return skeleton; } }

    // A copy made by Instantiate gets its own skeleton (and state) instead of sharing the original's.
    protected void Ensure()
    {
        if (_ownerId == GetInstanceID() && _skeleton != null) return;
        _ownerId = GetInstanceID();
        _skeleton = new Spine.Skeleton();
        Initialize();
    }
    protected virtual void Initialize() { }
}

public class SkeletonAnimation : SkeletonRenderer
{
    Spine.AnimationState _state;
    public Spine.AnimationState state { get { Ensure(); return _state; } }
    public string AnimationName { get { var e = state.GetCurrent(0); return e == null ? null : e.Animation.Name; } }
    protected override void Initialize() { _state = new Spine.AnimationState(); }
    void Update() { state.Update(Time.deltaTime); }
}

public class SkeletonAnimator : SkeletonRenderer { }
