/*
 * Plays one emotion stage on a UI Image whose material shows a horizontal strip of FrameRate
 * frames, selecting a frame by shifting the texture offset. Init resets state, scales the texture
 * to one frame, picks a weighted random sprite and schedules StartAnimation after StartOffset.
 * StartAnimation either holds the first or last frame or starts a per-frame tween that walks the
 * strip forward and back through ChangeFrame. When an Onse stage reaches the frame named by
 * EndFrame, CompleteAnimation waits EndOffset and then invokes the callback given to Init. Stop is
 * a coroutine that the owner yields on to halt the frame tweens.
 */
using DG.Tweening;
using Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Animations
{

    public class AnimationElement : MonoBehaviour
    {
        [SerializeField]
        private Image target;

        [SerializeField]
        private Vector2 currentOffset = Vector2.zero;
        /// <summary>
        /// Index of the frame shown, kept in the range 0 to FrameRate-1.
        /// </summary>
        [SerializeField]
        int count = 0;
        bool isStopping = false;
        public EmotionState State = EmotionState.Stopped;

        EmotionStage info;

        /// <summary>
        /// True while ChangeFrame walks backward from the last frame toward frame 0.
        /// </summary>
        bool isReverseAnimation = false;

        Tween changeFrameTween;
        Tween animationTween;
        Tween completeDelayedCall;

        Action<EmotionStage> onCompleteCallback;

        public void Init(EmotionStage info, Action<EmotionStage> onCompleteCallback = null)
        {
            this.onCompleteCallback = onCompleteCallback;
            isStopping = false;
            isReverseAnimation = false;

            this.info = info;
            animationTween.Kill();
            changeFrameTween.Kill();
            completeDelayedCall.Kill();

            target.material.SetTextureOffset("_MainTex", new Vector2(0f, 0f));
            // With a FrameRate of 4 the scale is 0.25, so the Image shows one quarter of the strip
            // at a time.
            target.material.SetTextureScale("_MainTex", new Vector2(1f / info.FrameRate, 1f));

            currentOffset = Vector2.zero;
            count = 0;

            ChangeTargetSprite();
            // StartAnimation waits StartOffset seconds. For Loop stages this delayed call repeats
            // up to 999 times, running StartAnimation again every StartOffset seconds.
            animationTween = DOVirtual.DelayedCall(info.StartOffset, () =>
            {
                StartAnimation();
            }, true);

            if (info.Duration == EmotionDuration.Loop)
            {
                animationTween.SetLoops(999, LoopType.Yoyo);
            }
        }

        /// <summary>
        /// Marks the element as stopping, lets StopEmotion either end the frame tween at once or
        /// wait one frame, then kills the start and frame tweens whatever frame is showing.
        /// </summary>
        public IEnumerator Stop()
        {
            isStopping = true;
            this.State = EmotionState.Stopping;
            yield return StopEmotion();
            animationTween.Kill();
            changeFrameTween.Kill();
            this.State = EmotionState.Stopped;
        }

        private void ChangeTargetSprite()
        {
            // Weighted pick: with ChanceToPlay values 0.2, 0.5 and 0.3 and a draw of 0.6, the
            // running total first reaches the draw at the second entry (0.7), which is chosen. If
            // the weights sum to less than the draw, the first entry is kept.
            var chance = UnityEngine.Random.Range(0f, 1f);
            var item = info.Sprite.FirstOrDefault();
            var totalChance = 0f;

            foreach (var a in info.Sprite)
            {
                totalChance += a.ChanceToPlay;

                if (totalChance >= chance)
                {
                    item = a;
                    break;
                }
            }

            target.sprite = item.Sprite;
        }

        private void StartAnimation()
        {
            this.State = EmotionState.Playing;
            ChangeTargetSprite();
            count = 0;

            switch (info.Duration)
            {
                case EmotionDuration.Onse:
                case EmotionDuration.Loop:
                    currentOffset = Vector2.zero;
                    target.material.SetTextureOffset("_MainTex", currentOffset);
                    changeFrameTween.Kill();
                    // The loop count 2*FrameRate-2 covers one round trip: with a FrameRate of 4
                    // the six calls show frames 1, 2, 3, 2, 1, 0. A stage ending on LastFrame
                    // stops at frame 3 after three calls, and one ending on FirstFrame stops at
                    // frame 0. Loop stages run the full trip and are restarted by the start tween.
                    changeFrameTween = DOVirtual.DelayedCall(info.DelayBetweenFrames, () => ChangeFrame(), true);
                    changeFrameTween.SetLoops((info.FrameRate * 2) - 2, LoopType.Yoyo);
                    break;

                case EmotionDuration.StayFirstFrame:
                    currentOffset = Vector2.zero;
                    target.material.SetTextureOffset("_MainTex", currentOffset);
                    break;

                case EmotionDuration.StayLastFrame:
                    // Offset of the last frame; a FrameRate of 4 gives 0.75.
                    currentOffset = new Vector2(1f - 1f / info.FrameRate, 0f);
                    target.material.SetTextureOffset("_MainTex", currentOffset);
                    break;
            }

        }

        /// <summary>
        /// The only path to the Init callback, reached from ChangeFrame. Loop, StayFirstFrame and
        /// StayLastFrame stages never get here.
        /// </summary>
        private void CompleteAnimation()
        {
            this.completeDelayedCall = DOVirtual.DelayedCall(info.EndOffset, () =>
            {
                this.State = EmotionState.Stopped;
                if (onCompleteCallback != null)
                {
                    onCompleteCallback(info);
                }
            }, true);
        }

        /// <summary>
        /// Ends the frame tween at once when the element already sits on the frame named by
        /// EndFrame; otherwise it yields until the end of the frame.
        /// </summary>
        IEnumerator StopEmotion()
        {
            if (info != null && count == info.FrameRate - 1 && isStopping && info.EndFrame == EmotionEndFrame.LastFrame)
            {
                changeFrameTween.Kill();
            }
            else if (info != null && count == 0 && isStopping && info.EndFrame == EmotionEndFrame.FirstFrame)
            {
                changeFrameTween.Kill();
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }

        private void ChangeFrame()
        {
            if (!isReverseAnimation)
            {
                // Clamping keeps count between 0 and FrameRate-1 even if more tween calls arrive.
                count = Math.Min(count + 1, info.FrameRate - 1);
            }
            else
            {
                count = Math.Max(count - 1, 0);
            }

            // Frame 2 of 4 gives an offset of 0.5.
            currentOffset = new Vector2((count * 1f) / info.FrameRate, 0f);
            target.material.SetTextureOffset("_MainTex", currentOffset);

            if (count == info.FrameRate - 1)
            {
                isReverseAnimation = true;
                if (info.EndFrame == EmotionEndFrame.LastFrame && info.Duration != EmotionDuration.Loop)
                {
                    changeFrameTween.Kill();
                    CompleteAnimation();
                }
            }

            if (count == 0)
            {
                isReverseAnimation = false;
                if (info.EndFrame == EmotionEndFrame.FirstFrame && info.Duration != EmotionDuration.Loop)
                {
                    changeFrameTween.Kill();
                    CompleteAnimation();
                }
            }
        }


        /// <summary>
        /// Kills all three tweens so none of them fires on a disabled or destroyed element.
        /// </summary>
        private void KillTweeners()
        {
            if (completeDelayedCall != null)
            {
                completeDelayedCall.Kill();
            }

            if (changeFrameTween != null)
            {
                changeFrameTween.Kill();
            }

            if (animationTween != null)
            {
                animationTween.Kill();
            }
        }

        void OnDestroy()
        {
            this.KillTweeners();
        }

        void OnDisable()
        {
            this.KillTweeners();
        }
    }

}
