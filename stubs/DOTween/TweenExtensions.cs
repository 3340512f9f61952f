// Stand-in for DOTween's tween settings and controls (DG.Tweening, Demigiant): SetLoops, SetEase,
// OnComplete, Kill and Complete. Like DOTween's, the controls accept a null or dead tween and do nothing.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Runs the tween loops times (-1: endlessly; 0 counts as 1).</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t == null || !t.active)
                return t;
            t.loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active)
                return t;
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active)
                t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete, first jumps to its end and raises its callbacks.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
                return;
            if (complete)
                t.CompleteNow();
            if (t.active)
                TweenManager.Remove(t);
        }

        /// <summary>Jumps to the end of the tween, raising its callbacks (endless loops: nothing happens).</summary>
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (t != null)
                t.CompleteNow();
        }
    }
}
