/*
 * Drives one character face. Init picks the girl id, makes sure every emotion target type has an
 * AnimationElement, subscribes to the EmotionsController and starts the Talking emotion. When the
 * controller starts a stage, the first element registered for that stage's target type plays it.
 * When the element completes, it asks the controller for the next stage, so stages advance through
 * this class. The controller's emotion start and end events are raised again as this class's own
 * events. A separate repeating timer rolls each AnimationInfo once per second to play its
 * Animation clip by chance. Init must run before SetEmotion, because emotionsController.Init is
 * what loads the emotions database.
 */
using Core;
using DG.Tweening;
using Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Animations
{
    [Serializable]
    public class AnimationInfo
    {
        public Animation Target;
        public AnimationClip Clip;
        /// <summary>
        /// Probability in the range 0 to 1, checked once per second; a value of 0.25 plays the clip
        /// in roughly a quarter of the checks while the Animation is idle.
        /// </summary>
        public float ChanceToPlay;
    }

    [Serializable]
    public class EmotionInfo
    {
        public EmotionTargetType TargetType;
        public AnimationElement TargetElement;
    }
    public class AnimationController : MonoBehaviour
    {
        /// <summary>
        /// Zero means unset, and Init only overwrites it in that case, so a value set in the
        /// inspector wins over the one passed in.
        /// </summary>
        [SerializeField]
        private int girlId;
        [SerializeField]
        private EmotionState EmotionState;
        [SerializeField]
        private EmotionsController emotionsController;
        [SerializeField]
        private List<AnimationInfo> animationInfos;
        [SerializeField]
        private List<EmotionInfo> emotionInfos;

        private EmotionType currentEmotion;

        private Tween checkAnimationToPlay;

        public event Action<Emotion> OnEmotionStarted;
        public event Action<Emotion> OnEmotionEnded;

        /// <summary>
        /// No prefab is drawn here: a face without its girl id takes the id of the girl shown, and
        /// a face without animated parts gets one part per target type.
        /// </summary>
        public void Init(int girlId)
        {
            if (this.girlId == 0)
            {
                this.girlId = girlId;
            }
            if (emotionInfos.Count == 0)
            {
                foreach (EmotionTargetType type in Enum.GetValues(typeof(EmotionTargetType)))
                {
                    var element = new GameObject(type.ToString()).AddComponent<AnimationElement>();
                    element.transform.SetParent(transform, false);
                    emotionInfos.Add(new EmotionInfo { TargetType = type, TargetElement = element });
                }
            }

            emotionsController.Init();
            // Each handler is removed before it is added, so a second Init call does not subscribe
            // twice and raise every event twice.
            emotionsController.OnEmotionStarted -= OnEmotionStartedHandler;
            emotionsController.OnEmotionStarted += OnEmotionStartedHandler;
            emotionsController.OnEmotionEnded -= OnEmotionEndedHandler;
            emotionsController.OnEmotionEnded += OnEmotionEndedHandler;

            emotionsController.OnEmotionStageStarted -= OnEmotionStageStarted;
            emotionsController.OnEmotionStageStarted += OnEmotionStageStarted;
            emotionsController.OnEmotionStageEnded -= OnEmotionStageEnded;
            emotionsController.OnEmotionStageEnded += OnEmotionStageEnded;

            // Starts the Talking emotion straight away; PlayEmotion returns early when no girl is
            // selected.
            emotionsController.PlayEmotion(EmotionType.Talking, girlId);

            if (animationInfos != null && animationInfos.Count > 0)
            {
                // The delayed call repeats for up to 9999 loops, so each AnimationInfo is rolled
                // every second, and the trailing true makes the delay ignore Time.timeScale. The
                // tween is kept in a field so OnDestroy can kill it.
                checkAnimationToPlay = DOVirtual.DelayedCall(1f, () =>
                {
                    foreach (AnimationInfo a in animationInfos)
                    {
                        ChancePlayAnimation(a);
                    }

                }, true).SetLoops(9999, LoopType.Yoyo);
            }
        }


        private void OnEmotionStartedHandler(Emotion emotion)
        {
            if (OnEmotionStarted != null)
            {
                OnEmotionStarted(emotion);
            }
        }

        private void OnEmotionEndedHandler(Emotion emotion)
        {
            if (OnEmotionEnded != null)
            {
                OnEmotionEnded(emotion);
            }
        }

        /// <summary>
        /// Hands a started stage to the first EmotionInfo whose TargetType matches. A stage with no
        /// matching element is never played and so never calls NextStage. The completion callback
        /// is what moves the emotion on to the stages with the next Order.
        /// </summary>
        private void OnEmotionStageStarted(EmotionStage stage)
        {
            if (emotionInfos != null && emotionInfos.Count > 0)
            {
                var emotionInfo = emotionInfos.FirstOrDefault(x => x.TargetType == stage.TargetType);

                if (emotionInfo != null)
                {
                    emotionInfo.TargetElement.Init(stage, (emotionStage) =>
                    {
                        emotionsController.NextStage();
                    });
                }
            }
        }

        private void OnEmotionStageEnded(EmotionStage stage)
        {
        }

        public void SetEmotion(EmotionType type)
        {
            emotionsController.PlayEmotion(type, girlId);
        }
        public void SetEmotion(EmotionType type, Data.OutfitType outfit)
        {
            emotionsController.PlayEmotion(type, outfit, girlId);
        }

        /// <summary>
        /// Stops each element in turn inside a coroutine, each waiting at most a frame, so this
        /// call returns before the elements have finished stopping.
        /// </summary>
        public void StopEmotion()
        {
            StartCoroutine(StopEmotionCoroutine());
        }

        IEnumerator StopEmotionCoroutine()
        {
            if (emotionInfos != null && emotionInfos.Count > 0)
            {
                this.EmotionState = EmotionState.Stopping;
                foreach (var info in emotionInfos)
                {
                    yield return info.TargetElement.Stop();
                }
            }

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// A draw from 0 to 1 at or below ChanceToPlay plays the clip, but only while the Animation
        /// is idle, so a running clip is not cut off and restarted.
        /// </summary>
        private void ChancePlayAnimation(AnimationInfo info)
        {
            if (UnityEngine.Random.Range(0f, 1f) <= info.ChanceToPlay && !info.Target.isPlaying)
            {
                info.Target.clip = info.Clip;
                info.Target.Play();
            }
        }

        /// <summary>
        /// Kills the roll timer and unhooks from the controller so the controller no longer calls
        /// into this destroyed component.
        /// </summary>
        void OnDestroy()
        {
            checkAnimationToPlay.Kill();
            emotionsController.OnEmotionStarted -= OnEmotionStartedHandler;
            emotionsController.OnEmotionEnded -= OnEmotionEndedHandler;

            emotionsController.OnEmotionStageStarted -= OnEmotionStageStarted;
            emotionsController.OnEmotionStageEnded -= OnEmotionStageEnded;

            StopAllCoroutines();
        }
    }
}
