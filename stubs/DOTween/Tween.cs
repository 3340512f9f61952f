// Stand-in for DOTween's tween types (DG.Tweening, Demigiant): a tween runs a value from its start to
// its end over simulated time, with loops, easing and callbacks. TweenManager drives them each frame.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>How a tween with several loops starts each new loop.</summary>
    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Each other loop runs backwards, from the end value to the start value.</summary>
        Yoyo
    }

    /// <summary>Easing curves. Unset uses the default (OutQuad).</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InBack,
        OutBack,
        InOutBack
    }

    /// <summary>
    /// A tween: after startup (its first update, where it reads its start value) it moves its value
    /// through each loop's duration; at the end of each loop it raises the step callback, at the end
    /// of the last loop onComplete, and is then killed. A tween whose target is destroyed stops
    /// without callbacks.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>Called once the tween reaches its end (not when it is killed).</summary>
        public TweenCallback onComplete;

        internal TweenCallback onStepComplete;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.Unset;
        internal bool active = true;
        internal bool started;
        internal int completedLoops;
        internal double position;
        internal UnityEngine.Object target;
        internal bool hasTarget;
        internal Action startup;
        internal Action<float> apply;

        internal Tween(float duration)
        {
            this.duration = Math.Max(0f, duration);
        }

        internal bool TargetGone
        {
            get { return hasTarget && target == null; }
        }

        /// <summary>Advances the tween by dt seconds.</summary>
        internal void Update(double dt)
        {
            if (!active)
                return;
            if (TargetGone)
            {
                TweenManager.Remove(this);
                return;
            }
            if (!Startup())
                return;

            position += dt;
            while (active)
            {
                if (duration > 0f && position < duration - 1e-6)
                {
                    Apply((float)(position / duration));
                    return;
                }
                position = duration > 0f ? Math.Max(0.0, position - duration) : 0.0;
                if (!FinishLoop())
                    return;
                if (duration <= 0f)
                    return;
            }
        }

        /// <summary>Ends the current loop; false when the tween is over.</summary>
        private bool FinishLoop()
        {
            Apply(1f);
            completedLoops++;
            bool last = loops >= 0 && completedLoops >= loops;
            if (!last)
            {
                Call(onStepComplete);
                return active;
            }
            Call(onStepComplete);
            if (!active)
                return false;
            Call(onComplete);
            TweenManager.Remove(this);
            return false;
        }

        /// <summary>Jumps to the end of the last loop and raises the callbacks. Tweens with endless loops are left alone.</summary>
        internal void CompleteNow()
        {
            if (!active || loops < 0)
                return;
            if (TargetGone)
            {
                TweenManager.Remove(this);
                return;
            }
            if (!Startup())
                return;
            completedLoops = loops - 1;
            position = 0;
            FinishLoop();
        }

        private bool Startup()
        {
            if (started)
                return true;
            started = true;
            if (startup == null)
                return true;
            try
            {
                startup();
                return true;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("DOTween: a tween's target could not be read, the tween was killed: " + ex.Message);
                TweenManager.Remove(this);
                return false;
            }
        }

        /// <summary>Sets the value for loop progress t (0..1), counting Yoyo's backward loops and the ease.</summary>
        private void Apply(float t)
        {
            if (apply == null || !active)
                return;
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1)
                t = 1f - t;
            try
            {
                apply(EaseCurve.Evaluate(ease, t));
            }
            catch (Exception ex)
            {
                if (TargetGone)
                {
                    TweenManager.Remove(this);
                    return;
                }
                UnityEngine.Debug.LogException(ex);
                TweenManager.Remove(this);
            }
        }

        /// <summary>Runs a callback; an exception in it is logged and does not stop the other tweens.</summary>
        private void Call(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        }
    }

    /// <summary>A tween of one value (DOFade, DOScale, DOVirtual.Float...).</summary>
    public class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration) { }
    }

    /// <summary>A tween made of several moves run as one (DOLocalJump, DOVirtual.DelayedCall).</summary>
    public sealed class Sequence : Tween
    {
        internal Sequence(float duration) : base(duration) { }
    }

    internal static class EaseCurve
    {
        private const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { var u = 1f - t; return 1f - u * u * u; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: { var u = t - 1f; return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f; }
                case Ease.InOutBack:
                    return t < 0.5f
                        ? Evaluate(Ease.InBack, t * 2f) / 2f
                        : 0.5f + Evaluate(Ease.OutBack, t * 2f - 1f) / 2f;
                default: return t * (2f - t); // OutQuad, the default ease
            }
        }
    }
}
