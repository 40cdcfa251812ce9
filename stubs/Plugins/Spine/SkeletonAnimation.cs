// Stand-in for the Spine runtime's SkeletonAnimation component: keeps the current skin, facing and animation so a
// host can print them; draws and animates nothing.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    public float timeScale = 1;

    // The state lives in this component's own fields (copied by Instantiate); skeleton and state are views of it.
    private string _skin, _animationName;
    private bool _flipX;

    public Spine.Skeleton skeleton => new Spine.Skeleton(this);

    public Spine.AnimationState state => new Spine.AnimationState(this);

    public string SkinName => _skin;

    public bool FlipX => _flipX;

    public string AnimationName => _animationName;

    internal void SetSkin(string name) => _skin = name;

    internal void SetFlipX(bool value) => _flipX = value;

    internal void SetAnimation(string name) => _animationName = name;
}

namespace Spine
{
    public class Skeleton
    {
        private readonly SkeletonAnimation _owner;

        internal Skeleton(SkeletonAnimation owner) => _owner = owner;

        public void SetSkin(string skinName) => _owner.SetSkin(skinName);

        public bool flipX { get => _owner.FlipX; set => _owner.SetFlipX(value); }
    }

    public class AnimationState
    {
        private readonly SkeletonAnimation _owner;

        internal AnimationState(SkeletonAnimation owner) => _owner = owner;

        public void ClearTracks() => _owner.SetAnimation(null);

        /// <summary>Only one track is kept: the last animation set on any track.</summary>
        public void SetAnimation(int trackIndex, string animationName, bool loop) => _owner.SetAnimation(animationName);
    }
}
