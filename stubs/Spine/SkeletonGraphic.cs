// Stand-in for Spine's SkeletonGraphic UI component (Spine.Unity): plays its starting animation on
// an AnimationState that advances with the simulated frames (Time.deltaTime * timeScale); nothing is
// drawn. Initialize(true) restarts it from startingAnimation.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;

        /// <summary>Length in seconds of each named animation; unnamed ones last AnimationState.DefaultDuration.</summary>
        public Dictionary<string, float> animationDurations = new Dictionary<string, float>();

        private AnimationState state;
        // Instantiate copies field values; the owner's instance id tells a copy that the state it holds is not its own.
        private int stateOwnerId;

        public AnimationState AnimationState
        {
            get { return IsValid ? state : null; }
        }

        public bool IsValid
        {
            get { return state != null && stateOwnerId == GetInstanceID(); }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        /// <summary>Builds the animation state (again, when overwrite) and starts startingAnimation.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite)
                return;
            state = new AnimationState(animationDurations);
            stateOwnerId = GetInstanceID();
            if (!string.IsNullOrEmpty(startingAnimation))
                state.SetAnimation(0, startingAnimation, startingLoop);
        }

        public virtual void Update()
        {
            if (freeze || !IsValid)
                return;
            AnimationState.Update(Time.deltaTime * timeScale);
        }
    }
}
