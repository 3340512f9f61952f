using DG.Tweening;
using UnityEngine;

namespace UI {
    /// <summary>
    /// Scale animation of a window: it grows in on Showing, shrinks out on Closing and pulses on
    /// Changing. Init must run first, since it records the scale the window returns to.
    /// </summary>
    public class UIAnimation : MonoBehaviour {
        [SerializeField]
        private float duration = 0.25f;

        [SerializeField]
        private float minScale = 0.9f;

        private Vector3 defaultScale = Vector3.one;
        private Tween tween;

        public void Init() {
            defaultScale = transform.localScale;
        }

        /// <summary>
        /// A new animation stops the one running; None leaves the window at its normal scale.
        /// </summary>
        public void PlayAnimation(UIAnimationType type) {
            if (tween != null) {
                tween.Kill();
                tween = null;
            }

            switch (type) {
                case UIAnimationType.None:
                    transform.localScale = defaultScale;
                    break;
                case UIAnimationType.Showing:
                    transform.localScale = defaultScale * minScale;
                    tween = transform.DOScale(defaultScale, duration).SetEase(Ease.OutBack);
                    break;
                case UIAnimationType.Closing:
                    transform.localScale = defaultScale;
                    tween = transform.DOScale(defaultScale * minScale, duration);
                    break;
                case UIAnimationType.Changing:
                    transform.localScale = defaultScale * minScale;
                    tween = transform.DOScale(defaultScale, duration * 0.5f);
                    break;
            }
        }

        private void OnDestroy() {
            if (tween != null) {
                tween.Kill();
            }
        }
    }
}
