// Stand-in for the Spine animation runtime (not Spine itself): skeletons with skins and coloured slots,
// and tracks whose time advances with the frames times timeScale. Each animation lasts two seconds here.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skin
    {
        public readonly string Name;

        public Skin(string name) { Name = name; }
    }

    public class Slot
    {
        public readonly string Name;
        public float R = 1f, G = 1f, B = 1f, A = 1f;

        public Slot(string name) { Name = name; }

        public void SetColor(Color color)
        {
            R = color.r;
            G = color.g;
            B = color.b;
            A = color.a;
        }
    }

    public class Skeleton
    {
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();

        public Skin Skin { get; private set; }

        public Slot FindSlot(string slotName)
        {
            if (!slots.TryGetValue(slotName, out Slot slot))
            {
                slots[slotName] = slot = new Slot(slotName);
            }
            return slot;
        }

        public void SetSkin(string skinName) { Skin = new Skin(skinName); }

        /// <summary>Every slot back to its setup colour, white.</summary>
        public void SetSlotsToSetupPose()
        {
            foreach (Slot slot in slots.Values)
            {
                slot.SetColor(Color.white);
            }
        }
    }

    public class TrackEntry
    {
        public const float Duration = 2f;
        public string AnimationName;
        public bool Loop;
        public float TrackTime;

        public float AnimationEnd { get { return Duration; } }

        public float AnimationTime { get { return Loop ? TrackTime % Duration : Mathf.Min(TrackTime, Duration); } }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return tracks[trackIndex] = new TrackEntry { AnimationName = animationName, Loop = loop };
        }

        public TrackEntry GetCurrent(int trackIndex) { return tracks.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null; }

        public void Update(float delta)
        {
            foreach (TrackEntry entry in tracks.Values)
            {
                entry.TrackTime += delta;
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1f;
        public Spine.AnimationState state = new Spine.AnimationState();
        readonly Skeleton skeleton = new Skeleton();

        public Skeleton Skeleton { get { return skeleton; } }

        void Update() { state.Update(Time.deltaTime * timeScale); }
    }
}
