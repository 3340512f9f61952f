/*
 * Drives the gatcha entry point, where the main button and the timer-complete button both call the
 * one callback given to Init. When the profit timer completes, the timer is swapped for the
 * complete button. Refresh unlocks the view, restarts an endless flash on the highlight image and
 * hides the warning. ShowWarning shows a marker that jumps every 1.7 seconds until HideWarning
 * kills its tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Data;
using UnityEngine;

public class UIGatcha : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Button button;

    [SerializeField]
    private UnityEngine.UI.Image flashImage;

    [SerializeField]
    private Transform lockTransform;

    [Header("Profit")]
    [SerializeField]
    private UnityEngine.UI.Button timerCompleteButton;

    [SerializeField]
    private ProfitTimer gatchaTimer;

    [SerializeField]
    private GameObject warning;

    [SerializeField]
    private List<ZoneOpenCondition> openConditions;

    private Action callback;

    /// <summary>
    /// The current half-cycle tween of the endless flash, replaced each time a half-cycle ends.
    /// </summary>
    private Tweener highlightFlashing;
    /// <summary>
    /// The looping delayed call that starts each jump.
    /// </summary>
    private Tween jumpAnimation;
    /// <summary>
    /// The latest movement tween of a jump, killed by HideWarning.
    /// </summary>
    private Tweener animationTweener;

    public void Init(Action callback)
    {
        this.callback = callback;

        button.onClick.AddListener(OnClick);
        timerCompleteButton.onClick.AddListener(OnClick);

        // Removed again in OnDestroy, so the handler does not outlive this element.
        gatchaTimer.OnTimerComplete += OnTimerComplete;

        Refresh();

        timerCompleteButton.gameObject.SetActive(false);
        gatchaTimer.gameObject.SetActive(true);
    }

    public void ShowWarning()
    {
        // Killing earlier tweens first keeps repeated calls from running several jump loops at
        // once.
        HideWarning();

        warning.SetActive(true);

        // Each of the 999 loops waits 1.7 s and then starts a jump. A jump takes 0.7 s up, 0.8 s
        // of waiting and 0.7 s down, so it finishes within one loop.
        jumpAnimation = DOVirtual.DelayedCall(1.7f, PlayAnimation)
            .SetLoops(999, LoopType.Yoyo);
    }

    private void PlayAnimation()
    {
        StartCoroutine(Jump());
    }

    private IEnumerator Jump()
    {
        animationTweener = warning.transform.DOLocalMoveY(60f, 0.7f);

        yield return new WaitForSeconds(0.8f);

        animationTweener = warning.transform.DOLocalMoveY(30f, 0.7f);

        yield return new WaitForSeconds(0.8f);
    }

    public void HideWarning()
    {
        if (animationTweener != null)
        {
            animationTweener.Kill();
            animationTweener = null;
        }

        if (jumpAnimation != null)
        {
            jumpAnimation.Kill();
            jumpAnimation = null;
        }

        warning.SetActive(false);
    }

    public void Refresh()
    {
        lockTransform.gameObject.SetActive(false);
        flashImage.gameObject.SetActive(true);

        StartFlashing();

        HideWarning();
    }

    private bool CheckZoneConditions()
    {
        // Every condition must hold, and a null list passes. A girl or item id not found in static
        // data counts as met, and unlisted types are skipped. For example, ReachDay with Count 5
        // fails while the profile day is 3.
        if (openConditions != null)
        {
            foreach (var condition in openConditions)
            {
                switch (condition.Type)
                {
                    case ZoneOpenConditionType.DateGirl:

                        int girlId = Convert.ToInt32(condition.Parameter);

                        var girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == girlId);

                        if (girl != null)
                            if (girl.CurrentDate < condition.Count)
                                return false;
      
                        break;

                    case ZoneOpenConditionType.Items:

                        int itemId = Convert.ToInt32(condition.Parameter);

                        var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == itemId);

                        if (item != null)
                            if (item.Count < condition.Count)
                                return false;
                        
                        break;

                    case ZoneOpenConditionType.ReachDay:

                        if (StaticData.Data.Profile.Day < condition.Count)
                            return false;

                        break;
                }
            }
        }

        return true;
    }

    private void StartFlashing()
    {
        // Killing the old chain first keeps only one flash cycle running.
        if (highlightFlashing != null)
            highlightFlashing.Kill();

        highlightFlashing = flashImage.DOFade(0, 1f);

        // Fades out over 1 s and back in over 1 s, then calls itself again, giving an endless
        // 2-second pulse.
        highlightFlashing.onComplete = () =>
        {
            highlightFlashing = flashImage.DOFade(1f, 1f);
            highlightFlashing.onComplete = StartFlashing;
        };
    }

    private void OnDestroy()
    {
        highlightFlashing.Kill();
        jumpAnimation?.Kill();
        // Unsubscribes so the timer no longer calls into this destroyed element.
        gatchaTimer.OnTimerComplete -= OnTimerComplete;
    }

    private void OnTimerComplete()
    {
        timerCompleteButton.gameObject.SetActive(true);
        gatchaTimer.gameObject.SetActive(false);
    }

    private void OnClick()
    {
        if (callback != null)
            callback();
    }
}
