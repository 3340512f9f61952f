/*
 * Drives the splash screen display from the controller's data. Init starts a fixed fake fill in
 * FakeProgress mode and schedules the downloading text. In the other modes, Refresh stops the
 * running tween and the dot coroutine, then either shows a full bar with animated text or tweens
 * the bar toward the sent progress. Once a positive progress is being shown, Update writes the
 * elapsed seconds to the timer.
 */
using System.Collections;
using DG.Tweening;
using Data.Localization;
using Locale = Data.Localization.Locale;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UISplashScreenWindow : UIBaseWindow
    {
        [SerializeField]
        private UIProgressBar progressBar;
        [SerializeField]
        private Text loadingText;
        [SerializeField]
        private Text downloadingText;
        [SerializeField]
        private Text downloadTimer;

        private UISplashScreenController controller;

        private Tween progressDelayedCall;
        private Tween downloadingTextAppearDelayedCall;
        private Coroutine animateTextCoroutine;
        
        /// <summary>
        /// Last value shown on the bar; each new progress tween starts from it, so the bar
        /// continues instead of jumping back.
        /// </summary>
        private float currentProgress;
        private string dots;

        /// <summary>
        /// Set on the first tween step whose target is positive and never reset, so the timer
        /// counts from that moment.
        /// </summary>
        private bool isTimerStart;
        private float startTime;

        /// <summary>
        /// FakeProgress mode plays a fixed 2 second progress fill from 0 to 1. In every mode the
        /// downloading text shows only after 10 seconds.
        /// </summary>
        public void Init(UISplashScreenController controller)
        {
            this.controller = controller;
            if (this.controller.Type == SplashScreenType.FakeProgress)
            {
                progressDelayedCall = DOVirtual.Float(0, 1f, 2, f => { progressBar.SetProgress(f); });
                // проигрывается анимация прогресса
            }
            
            if (downloadingText != null)
            {
                // Hidden at start and shown later by the delayed call, which is scheduled in every
                // mode.
                downloadingText.gameObject.SetActive(false);
            }
            downloadingTextAppearDelayedCall = DOVirtual.DelayedCall(10f, () =>
            {
                if (downloadingText != null)
                {
                    downloadingText.gameObject.SetActive(true);
                }
            });
        }

        public override void Refresh()
        {
            // FakeProgress ignores updates and keeps its fixed animation running.
            if (controller.Type == SplashScreenType.FakeProgress)
            {
                return;
            }
            // Stops the previous progress tween and dot coroutine, so only one of each writes to
            // the bar and the text.
            Kill();
            if (controller.Type == SplashScreenType.Text)
            {
                // Text mode shows a full bar together with the sent text.
                progressBar.SetProgress(1f);
                loadingText.text = controller.Data.text;
                animateTextCoroutine = StartCoroutine(AnimateText());
            }
            else
            {
                var progress = controller.Data.progress;
                // Tweens over one second from the last shown value: with currentProgress 0.3 and a
                // progress of 0.8, the label ends as the localized loading word followed by 80%.
                progressDelayedCall = DOVirtual.Float(currentProgress, controller.Data.progress, 1f,
                    f =>
                    {
                        currentProgress = f;
                        if (progress > 0 && !isTimerStart)
                        {
                            startTime = Time.time;
                            isTimerStart = true;
                        }

                        progressBar.SetProgress(f);
                        progressBar.SetText(string.Format("{0} {1:0}%", Locale.Get("loading"), f * 100f));
                    });

                // задаётся значение setProgress
            }
        }

        private void Update()
        {
            if (isTimerStart)
            {
                // Elapsed seconds with two decimals, so 3.456 shows as 3.46.
                downloadTimer.text = (Time.time - startTime).ToString("F2");
            }
        }

        /// <summary>
        /// Cycles the suffix through ., .., ... and empty every 0.8 seconds, rebuilding the label
        /// from the current data text each time; it ends at once when animation is off.
        /// </summary>
        private IEnumerator AnimateText()
        {
            if (!controller.Data.isAnimateText)
            {
                yield break;
            }
            dots = "";
            while (true)
            {
                if (dots != "...")
                {
                    dots += ".";
                }
                else
                {
                    dots = "";
                }

                loadingText.text = controller.Data.text + dots;
                yield return new WaitForSeconds(0.8f);
            }
        }

        private void OnDestroy()
        {
            // The appear call is killed only here, because Kill leaves it running across
            // refreshes.
            downloadingTextAppearDelayedCall.Kill();
            Kill();
        }

        private void Kill()
        {
            if (progressDelayedCall != null)
            {
                progressDelayedCall.Kill();
            }

            if (animateTextCoroutine != null)
            {
                StopCoroutine(animateTextCoroutine);
                animateTextCoroutine = null;
            }
        }
    }
}
