// Plain stand-in for the Spine runtime and SkeletonGraphic: no skeleton data, every animation lasts 1 s.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class Animation
    {
        public string name;
        public string Name { get { return name; } }
    }

    public class TrackEntry
    {
        public Animation animation;
        public Animation Animation { get { return animation; } }
        public bool Loop;
        internal int m_Track, m_Completes;
        internal float m_Time;
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();

        // Raised when a non-looping animation has played through, and at each loop's end.
        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any name is accepted here, whereas Spine throws an ArgumentException for an
            // animation name that is not in the skeleton data.
            var e = new TrackEntry { animation = new Animation { name = animationName }, Loop = loop, m_Track = trackIndex };
            m_Tracks[trackIndex] = e;
            return e;
        }

        public void ClearTracks() { m_Tracks.Clear(); }

        internal void Update(float dt)
        {
            foreach (var e in new List<TrackEntry>(m_Tracks.Values))
            {
                if (e.m_Completes > 0 && !e.Loop) continue;
                e.m_Time += dt;
                while (e.m_Time >= e.m_Completes + 1 && (e.Loop || e.m_Completes == 0))
                {
                    e.m_Completes++;
                    Complete?.Invoke(e);
                    if (!m_Tracks.TryGetValue(e.m_Track, out var now) || now != e) break;
                }
            }
        }
    }

    public class Skeleton
    {
        /// <summary>
        /// Does nothing in this stub, whereas Spine resets each slot's attachment and colour to the
        /// setup pose.
        /// </summary>
        public void SetSlotsToSetupPose() { }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : Object { }

    public class SkeletonGraphic : Graphic
    {
        // Graphics whose animation state exists; advanced each frame while active and enabled.
        static readonly List<SkeletonGraphic> s_All = new List<SkeletonGraphic>();

        static SkeletonGraphic()
        {
            EngineLoop.Tick += dt =>
            {
                s_All.RemoveAll(g => g == null);
                foreach (var g in s_All.ToArray()) if (g.enabled && g.gameObject.activeInHierarchy) g.m_State.Update(dt);
            };
            EngineLoop.Resetting += () => s_All.Clear();
        }

        public SkeletonDataAsset skeletonDataAsset;
        AnimationState m_State;
        Skeleton m_Skeleton;

        public AnimationState AnimationState
        {
            get
            {
                if (m_State == null)
                {
                    m_State = new AnimationState();
                    s_All.Add(this);
                }
                return m_State;
            }
        }

        public Skeleton Skeleton { get { return m_Skeleton ?? (m_Skeleton = new Skeleton()); } }

        // Clears the tracks; the animation state (and who listens to it) is kept.
        public void Initialize(bool overwrite) { AnimationState.ClearTracks(); }
    }
}
