// Stand-in for the Spine runtime's animation state (Spine): tracks that play named animations over
// simulated time, with no skeleton data to draw. An animation lasts its duration (one second when
// the caller gives none) and its entry raises Complete each time it reaches its end.
using System.Collections.Generic;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; private set; }
    }

    public class TrackEntry
    {
        private int completions;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
            TimeScale = 1f;
        }

        public int TrackIndex { get; private set; }
        public Animation Animation { get; private set; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; }
        public float TrackTime { get; set; }
        public float AnimationEnd
        {
            get { return Animation.Duration; }
        }
        /// <summary>True once a non-looping entry has reached its end.</summary>
        public bool IsComplete
        {
            get { return completions > 0; }
        }

        /// <summary>Raised when the animation reaches its end (each loop, for a looping one).</summary>
        public event TrackEntryDelegate Complete;

        internal void Advance(float delta, AnimationState state)
        {
            if (!Loop && completions > 0)
                return;
            TrackTime += delta * TimeScale;
            float duration = Animation.Duration;
            while (TrackTime >= duration * (completions + 1) && (Loop || completions == 0))
            {
                completions++;
                Complete?.Invoke(this);
                state.RaiseComplete(this);
                if (duration <= 0f)
                    break;
            }
        }

        public override string ToString()
        {
            return Animation.Name;
        }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<string, float> durations;

        public const float DefaultDuration = 1f;

        public AnimationState(Dictionary<string, float> durations = null)
        {
            this.durations = durations ?? new Dictionary<string, float>();
            TimeScale = 1f;
        }

        public float TimeScale { get; set; }

        /// <summary>Raised when any track's animation reaches its end.</summary>
        public event TrackEntryDelegate Complete;

        /// <summary>Replaces what the track plays with the named animation, from its start.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            float duration;
            if (!durations.TryGetValue(animationName ?? string.Empty, out duration))
                duration = DefaultDuration;
            var entry = new TrackEntry(trackIndex, new Animation(animationName, duration), loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            return tracks.TryGetValue(trackIndex, out entry) ? entry : null;
        }

        public void ClearTracks()
        {
            tracks.Clear();
        }

        /// <summary>Moves every track on by delta seconds (scaled by TimeScale).</summary>
        public void Update(float delta)
        {
            foreach (TrackEntry entry in new List<TrackEntry>(tracks.Values))
            {
                if (GetCurrent(entry.TrackIndex) == entry)
                    entry.Advance(delta * TimeScale, this);
            }
        }

        internal void RaiseComplete(TrackEntry entry)
        {
            Complete?.Invoke(entry);
        }
    }
}
