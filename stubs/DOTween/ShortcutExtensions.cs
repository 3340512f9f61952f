// Stand-in for DOTween's shortcut extensions (DG.Tweening, Demigiant): DOFade, DOColor, DOScale,
// DOMove*, DOLocalMove*, DOLocalRotate, DOLocalJump, DOAnchorPosY and DOSizeDelta. Each reads its
// start value when the tween starts, and stops silently once its target is destroyed.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut reads its start value in startup and writes lerp(start, end, eased t) in
    /// apply, then registers the tween through TweenManager.Add. Unlike DOTween, the move,
    /// anchor-position, size and jump shortcuts here take no snapping argument. DOLocalRotate takes
    /// no RotateMode and always turns the short way, as DOTween's default Fast mode does.
    /// </summary>
    public static class ShortcutExtensions
    {
        /// <summary>A tweener on target: read() gives the start value at startup, write() takes lerp(start, end, eased t).</summary>
        private static Tweener Make<TV>(UnityEngine.Object target, float duration, Func<TV> read, TV end, Func<TV, TV, float, TV> lerp, Action<TV> write)
        {
            var t = new Tweener(duration);
            t.target = target;
            t.hasTarget = true;
            TV start = default(TV);
            t.startup = () => start = read();
            t.apply = e => write(lerp(start, end, e));
            return TweenManager.Add(t);
        }

        private static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        private static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t)); }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t)); }

        private static Color Lerp(Color a, Color b, float t) { return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t)); }

        private static Color WithAlpha(Color c, float a) { return new Color(c.r, c.g, c.b, a); }

        // ---- Graphic (Image, Text) and SpriteRenderer ----

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, duration, () => target.color.a, endValue, Lerp, a => target.color = WithAlpha(target.color, a));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Make(target, duration, () => target.color, endValue, Lerp, c => target.color = c);
        }

        // ---- Transform ----

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () => target.localScale, endValue, Lerp, v => target.localScale = v);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.position.x, endValue, Lerp, x => { var p = target.position; target.position = new Vector3(x, p.y, p.z); });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.position.y, endValue, Lerp, y => { var p = target.position; target.position = new Vector3(p.x, y, p.z); });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.localPosition.x, endValue, Lerp, x => { var p = target.localPosition; target.localPosition = new Vector3(x, p.y, p.z); });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.localPosition.y, endValue, Lerp, y => { var p = target.localPosition; target.localPosition = new Vector3(p.x, y, p.z); });
        }

        /// <summary>Turns to the end angles the short way round (each axis moves at most 180 degrees).</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero, delta = Vector3.zero;
            var t = new Tweener(duration);
            t.target = target;
            t.hasTarget = true;
            t.startup = () =>
            {
                start = target.localEulerAngles;
                delta = new Vector3(ShortAngle(endValue.x - start.x), ShortAngle(endValue.y - start.y), ShortAngle(endValue.z - start.z));
            };
            t.apply = e => target.localEulerAngles = new Vector3(start.x + delta.x * e, start.y + delta.y * e, start.z + delta.z * e);
            return TweenManager.Add(t);
        }

        private static float ShortAngle(float d)
        {
            d %= 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>
        /// Moves to endValue while hopping numJumps times up to jumpPower above the straight path
        /// (each hop rises and falls on an OutQuad curve).
        /// </summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            if (numJumps < 1) numJumps = 1;
            Vector3 start = Vector3.zero;
            var s = new Sequence(duration);
            s.target = target;
            s.hasTarget = true;
            s.startup = () => start = target.localPosition;
            s.apply = e =>
            {
                var p = Lerp(start, endValue, e);
                float hop = e * numJumps;
                float u = hop >= numJumps ? 1f : hop - (float)Math.Floor(hop);
                float h = u < 0.5f ? EaseCurve.Evaluate(Ease.OutQuad, u * 2f) : EaseCurve.Evaluate(Ease.OutQuad, (1f - u) * 2f);
                target.localPosition = new Vector3(p.x, p.y + jumpPower * h, p.z);
            };
            return TweenManager.Add(s);
        }

        // ---- RectTransform ----

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.anchoredPosition.y, endValue, Lerp, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, duration, () => target.sizeDelta, endValue, Lerp, v => target.sizeDelta = v);
        }
    }
}
