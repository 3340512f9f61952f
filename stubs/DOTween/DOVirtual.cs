// Stand-in for DOTween's DOVirtual (DG.Tweening, Demigiant): tweens with no target — a delayed
// call and a float handed to a callback.
namespace DG.Tweening
{
    public static class DOVirtual
    {
        /// <summary>
        /// Calls callback after delay seconds. Like DOTween's, the callback runs at the end of every
        /// loop (SetLoops repeats it); onComplete runs once after the last loop.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = new Sequence(delay);
            s.onStepComplete = callback;
            return TweenManager.Add(s);
        }

        /// <summary>Tweens a float from from to to over duration, handing each value to onVirtualUpdate.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            var t = new Tweener(duration);
            t.apply = e =>
            {
                if (onVirtualUpdate != null)
                    onVirtualUpdate(from + (to - from) * e);
            };
            return TweenManager.Add(t);
        }
    }
}
