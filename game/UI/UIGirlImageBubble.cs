/*
 * Drives a speech bubble over a girl image through a small state machine. Showing fades the text
 * and background in, and Printing types the localized line one character at a time. FullText then
 * holds the whole line for a time that grows with its length, and Hiding fades out before the
 * object is deactivated and marked Hidden. Each step is chained from a DOTween delayed call.
 * StartPrinting runs Clear before entering Showing, so a new line can restart the cycle from any
 * state, and isReady is true only once the cycle is back at Hidden.
 */
using Dialog;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Data.Localization;

namespace UI
{
    public class UIGirlImageBubble : MonoBehaviour
    {
        [SerializeField] private Text text;
        [SerializeField] private Image background;

        /// <summary>
        /// Current stage of the cycle, written only by ChangeState; the printing tick stops adding
        /// characters once the stage leaves Printing.
        /// </summary>
        private PrintingState State;
        private ReplicInfo info;
        private string replic;
        private Tweener textTweener;
        private Tweener imageTweener;
        private Tween textPrinter;
        private Tween completeDelayedCall;
        private Tween showingDelayedCall;
        private Tween fullTextDelayedCall;

        private int currentCharIndex = 0;
        /// <summary>
        /// Seconds used both for the fade-out and for the wait before deactivation, so the object
        /// turns off as the fade ends.
        /// </summary>
        private float delayToComplete = 0.5f;
        /// <summary>
        /// Seconds for the fade-in, and also the wait before Printing starts, so typing begins as
        /// the bubble becomes opaque.
        /// </summary>
        private float delayToStart = 0.2f;

        public bool isReady => State == PrintingState.Hidden;

        public void StartPrinting(GirlImagesSettings.GirlImageSettings settings, ReplicInfo info)
        {
            GetComponent<RectTransform>().anchoredPosition = settings.bubblePosition;
            // Bubbles whose settings are not isLeft get the background turned 180 degrees around
            // Y, which flips it horizontally.
            background.transform.localEulerAngles = new Vector3(0, settings.isLeft ? 0 : 180, 0);
            this.info = info;
            replic = LocalizationManager.Instance.GetLocalizedText(this.info.LocalizationKey);
            // Entering Hidden runs no action; it only sets State before Clear kills the previous
            // cycle's tweens.
            ChangeState(PrintingState.Hidden);
            text.text = string.Empty;
            Clear();
            ChangeState(PrintingState.Showing);
        }

        /// <summary>
        /// Zeroes the alpha of text and background and kills every tween and delayed call held in
        /// the fields, so no earlier callback can change state later; used on restart and on
        /// destroy.
        /// </summary>
        public void Clear()
        {
            text.text = string.Empty;
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
            background.color = new Color(background.color.r, background.color.g, background.color.b, 0);

            // Kill(false) stops the fade where it is, so the alpha stays at the zero set above.
            if (textTweener != null)
                textTweener.Kill(false);
            if (imageTweener != null)
                imageTweener.Kill(false);
            if (showingDelayedCall != null)
                showingDelayedCall.Kill();

            if (textPrinter != null)
                textPrinter.Kill();

            if (fullTextDelayedCall != null)
                fullTextDelayedCall.Kill();

            if (completeDelayedCall != null)
                completeDelayedCall.Kill();
            
        }
        
        void ChangeState(PrintingState state)
        {
            State = state;

            switch (State)
            {
                case PrintingState.Showing:
                    Show();
                    break;
                case PrintingState.Printing:
                    if (showingDelayedCall != null)
                        showingDelayedCall.Kill();
                    
                    currentCharIndex = 0;
                    if (textPrinter != null)
                        textPrinter.Kill();
                    text.text = string.Empty;
                    // One character is added every 0.035 s; the loop count equals the line length,
                    // and an empty line still runs one loop, which adds nothing.
                    textPrinter =  DOVirtual.DelayedCall(0.035f, () =>
                    {
                        if (State == PrintingState.Printing && currentCharIndex < replic.Length)
                        {
                            text.text += replic[currentCharIndex];
                            currentCharIndex++;
                        }
                    }, true);
                    // onComplete fires after the last loop, not after each one, so FullText comes
                    // once typing ends; a 20-character line gets there after about 0.7 s.
                    textPrinter.onComplete = () =>
                    {
                        ChangeState(PrintingState.FullText);
                    };
                    textPrinter.SetLoops(replic.Length);
                    break;

                case PrintingState.FullText:
                    if (textPrinter != null)
                        textPrinter.Kill();
                    text.text = replic;
                    float symbolDelay = 0.055f;
                    // The full line stays for 0.055 s per character plus 2 s, e.g. 20 characters
                    // give 3.1 s; then Hiding starts the fade, and delayToComplete later the
                    // object is deactivated and set Hidden.
                    fullTextDelayedCall =  DOVirtual.DelayedCall(replic.Length*symbolDelay + 2.0f, () =>
                    {
                        ChangeState(PrintingState.Hiding);
                        completeDelayedCall = DOVirtual.DelayedCall(delayToComplete, () =>
                        {
                            gameObject.SetActive(false);
                            ChangeState(PrintingState.Hidden);
                        }, true);
                    }, true);
                    break;
                
                case PrintingState.Hiding:
                    Hide();
                    break;
                
                case PrintingState.Hidden:
                    break;
            }
        }
        
        void Show()
        {
            gameObject.SetActive(true);
            textTweener = text.DOFade(1f,delayToStart);
            imageTweener = background.DOFade(1, delayToStart);
            // After delayToStart, the same span as both fades, the bubble moves to Printing.
            showingDelayedCall = DOVirtual.DelayedCall(delayToStart, ()=> { ChangeState(PrintingState.Printing); }, true);
        }

        /// <summary>
        /// Only starts the fade-outs; deactivation and the Hidden state come from the delayed call
        /// set up in FullText.
        /// </summary>
        public void Hide()
        {
            textTweener = text.DOFade(0,delayToComplete);
            imageTweener = background.DOFade(0, delayToComplete);
        }

        /// <summary>
        /// Kills the tweens so none of their callbacks run against a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            Clear();
        }
    }
} 
