/*
 * Shows one dialogue line in a box. It fades the box in, types the localized text one character at
 * a time with a sound for each character, holds the full text, then can fade out and report
 * completion. A single PrintingState field drives the flow: ChangeState runs each stage's entry
 * work, and stages hand off to each other through DOTween delayed calls, each kept in a field so
 * Clear can kill it. Init must run before StartPrinting, which stores the delays and callbacks
 * that later stages read. A button click moves the line forward.
 */
using Core;
using Data;
using Data.Localization;
using DG.Tweening;
using Dialog;
using Sound;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIReplicaElement : MonoBehaviour
    {
        /// <summary>
        /// Current stage; the typing tick and click handling read it, and only a click during
        /// FullText writes it outside ChangeState.
        /// </summary>
        [SerializeField] PrintingState State;
        [SerializeField] int dialogMaxChars;
        [SerializeField] Text text;
        [SerializeField] Image background;
        [SerializeField] Text girlName;
        [SerializeField] Button button;

        /// <summary>
        /// Set by Init; its Name is the speaker label for lines that are not UserDialog.
        /// </summary>
        GirlStaticData girl;

        /// <summary>
        /// Fade-in length and the wait before typing starts, in seconds.
        /// </summary>
        float delayToStart;
        /// <summary>
        /// Fade-out length, and the wait after the full-text hold before completion is reported.
        /// </summary>
        float delayToComplete;

        Action startTalkingCallback;
        Action completeTalkingCallback;
        Action<ReplicInfo> fullCompleteCallback;

        ReplicInfo info;

        Tweener textTweener;
        Tweener imageTweener;
        Tweener girlNameTweener;

        /// <summary>
        /// Pending delayed calls are stored so Clear or a stage change can kill them before they
        /// fire.
        /// </summary>
        Tween textPrinter;
        Tween completeDelayedCall;
        Tween showingDelayedCall;
        Tween fullTextDelayedCall;
        Tween hideDelayedCall;

        int currentReplic;
        /// <summary>
        /// Index of the next character of fullReplic to append while typing.
        /// </summary>
        int currentCharIndex;

        string fullReplic;

        /// <summary>
        /// When false, the box stays visible after the line and the full-text hold stretches to
        /// 30.055 s per character.
        /// </summary>
        bool needHide;

        public void Init(GirlStaticData girl)
        {
            this.girl = girl;

            needHide = false;

            if(girlName != null)
                girlName.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(girl.Name);

            // Listeners are removed first so calling Init again does not stack OnButtonClick
            // handlers.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnButtonClick);

            // No case handles Hidden, so this only records the state.
            ChangeState(PrintingState.Hidden);
            text.text = string.Empty;
        }
        
        public void StartPrinting(ReplicInfo info, float delayToStart, float delayToComplete, Action startTalkingCallback, Action completeTalkingCallback, Action<ReplicInfo> fullCompleteCallback, bool needHide = true)
        {
            Singleton<SoundManager>.Instance.PlaySound("dialogue_window_show");

            var localizationText = Singleton<LocalizationManager>.Instance.GetLocalizedText(info.LocalizationKey);
            
            this.needHide = needHide;

            fullReplic = localizationText;
            this.delayToStart = delayToStart;
            this.delayToComplete = delayToComplete;
            this.startTalkingCallback = startTalkingCallback;
            this.completeTalkingCallback = completeTalkingCallback;
            this.fullCompleteCallback = fullCompleteCallback;
            this.info = info;

            // Clear runs after the new values are stored and before Showing, so old tweens cannot
            // fire into the new line and the fade-in starts from alpha 0.
            Clear();

            gameObject.SetActive(true);
            
            // Player lines are labelled with the localized "you" key; other lines use the girl set
            // by Init, so Init must have run first.
            if(info.Type == ReplicType.UserDialog)
            {
                if (girlName != null)
                {
                    girlName.text = Singleton<LocalizationManager>.Instance.GetLocalizedText("you");
                }
            }
            else
            {
                if (girlName != null)
                {
                    girlName.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(girl.Name);
                }
            }

            ChangeState(PrintingState.Showing);
        }

        /// <summary>
        /// Makes text, background and name fully transparent and kills every stored tween;
        /// Kill(false) does not complete them, so their callbacks never run.
        /// </summary>
        public void Clear()
        {
            text.text = string.Empty;

            text.color = new Color(text.color.r,
                                    text.color.g,
                                    text.color.b,
                                    0);

            background.color = new Color(background.color.r,
                                        background.color.g,
                                        background.color.b,
                                        0);

            if(girlName!=null)
            {
                girlName.color = new Color(girlName.color.r,
                                        girlName.color.g,
                                        girlName.color.b,
                                        0);
            }

            // отобразить персонажа и фон
            if (textTweener != null)
                textTweener.Kill(false);

            if (imageTweener != null)
                imageTweener.Kill(false);

            if (girlNameTweener != null)
                girlNameTweener.Kill(false);

            if (showingDelayedCall != null)
                showingDelayedCall.Kill(false);

            // отобразить текст диалога
            if (textPrinter != null)
                textPrinter.Kill(false);

            if (fullTextDelayedCall != null)
                fullTextDelayedCall.Kill(false);

            // задерживаем чтобы наш диалог определенное время отображался
            if (completeDelayedCall != null)
                completeDelayedCall.Kill(false);

            if (hideDelayedCall != null)
                hideDelayedCall.Kill(false);
        }

        /// <summary>
        /// Sets State and runs the entry work of the new stage.
        /// </summary>
        private void ChangeState(PrintingState state)
        {
            State = state;

            switch (State)
            {
                case PrintingState.Showing:
                    Show();
                    break;

                case PrintingState.Printing:

                    // A click can reach Printing before Show's delayed call fires; killing that
                    // call stops a second entry that would restart the typing.
                    if (showingDelayedCall != null)
                        showingDelayedCall.Kill(false);

                    // Resetting the index and the text lets typing start again from the first
                    // character.
                    currentCharIndex = 0;

                    if (textPrinter != null)
                        textPrinter.Kill(false);

                    text.text = string.Empty;

                    if (startTalkingCallback != null) startTalkingCallback();

                    // printing replies here

                    textPrinter = DOVirtual.DelayedCall(0.035f, () =>
                    {
                        // Guards against a tick firing after State has already moved on, and
                        // against the one loop that an empty line still runs.
                        if (State == PrintingState.Printing && currentCharIndex < fullReplic.Length)
                        {
                            // One sound per appended character, chosen by speaker.
                            if (info.Type == ReplicType.UserDialog)
                            {
                                Singleton<SoundManager>.Instance.PlaySound("text_hero");
                            }
                            else
                            {
                                Singleton<SoundManager>.Instance.PlaySound("text_interlocutor");
                            }

                            text.text += fullReplic[currentCharIndex];
                            currentCharIndex++;
                        }

                    })
                    .OnComplete(() =>
                    {
                        // Runs after the last loop; for example, a 20-character line at 0.035 s
                        // per loop reaches FullText after about 0.7 s.
                        ChangeState(PrintingState.FullText);
                    })
                    .SetLoops(fullReplic.Length);

                    break;

                case PrintingState.FullText:

                    // When a click leads here, this stops the remaining typing ticks; Kill(false)
                    // also keeps OnComplete from entering FullText a second time.
                    if (textPrinter != null)
                        textPrinter.Kill(false);

                    text.text = fullReplic;

                    if (completeTalkingCallback != null) completeTalkingCallback();

                    // Hold time per character: a 20-character line waits 1.1 s when it will hide
                    // and 601.1 s when it will not.
                    float time = needHide ? 0.055f : 30.055f;

                    // при переходе на достаточно длительные реплики - слишком много времени ожидания
                    fullTextDelayedCall = DOVirtual.DelayedCall(fullReplic.Length * time, () =>
                    {
                        if(needHide)
                        {
                            // Hiding fades out over delayToComplete, alongside the equal
                            // delayToComplete wait started below.
                            ChangeState(PrintingState.Hiding);
                        }

                        // по истечение времени задержки - скрываем таки диалог
                        completeDelayedCall = DOVirtual.DelayedCall(delayToComplete, () =>
                        {
                            // Runs whether or not the box hides; only deactivation depends on
                            // needHide. The box hides first, so a next line that the callback
                            // starts on it stays shown.
                            if(needHide)
                            {
                                gameObject.SetActive(false);
                                ChangeState(PrintingState.Hidden);
                            }

                            if (fullCompleteCallback != null) fullCompleteCallback(info);
                        });
                    });

                    break;

                case PrintingState.Hiding:

                    Hide();

                    break;
            }
        }

        private void Show()
        {
            gameObject.SetActive(true);

            // отобразить персонажа и фон
            textTweener = text.DOFade(1, delayToStart);
            imageTweener = background.DOFade(1, delayToStart);
            if(girlName!=null)
                girlNameTweener = girlName.DOFade(1, delayToStart);

            // Typing begins once the fade-in ends; a click during Showing gets there sooner.
            showingDelayedCall = DOVirtual.DelayedCall(delayToStart, () =>
            {
                ChangeState(PrintingState.Printing);
            });
        }

        /// <summary>
        /// Fades text, background and name to transparent over delayToComplete, then deactivates
        /// the object; it does not change State.
        /// </summary>
        public void Hide()
        {
            textTweener = text.DOFade(0, delayToComplete);
            imageTweener = background.DOFade(0, delayToComplete);

            if (girlName != null)
                girlNameTweener = girlName.DOFade(0, delayToComplete);

            // Stored so Clear can cancel it when a new line starts or the object is destroyed.
            hideDelayedCall = DOVirtual.DelayedCall(delayToComplete, () =>
            {
                gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Clicks move the line forward; in Hidden and Hiding they do nothing.
        /// </summary>
        private void OnButtonClick()
        {
            switch (State)
            {
                case PrintingState.Showing:
                case PrintingState.Printing:

                    // Steps to the state declared next in the PrintingState enum and runs its
                    // entry work.
                    ChangeState(State+1);

                    break;

                case PrintingState.FullText:

                    // Completing the hold call runs its callback now, so hiding (when needHide)
                    // and the delayToComplete wait start immediately; the Kill afterwards only
                    // removes the finished tween.
                    fullTextDelayedCall.Complete(true);
                    fullTextDelayedCall.Kill(false);

                    // Set directly, without ChangeState, so no entry work runs and later clicks
                    // match no case.
                    State = PrintingState.Hiding;

                    break;
            }
        }

        private void OnDestroy()
        {
            // Kills pending tweens so none call into this component after it is destroyed.
            Clear();
        }
    }
}
