/*
 * Creates tooltip windows under the UIManager transform and paces the income, gatcha group and
 * floating ones through one shared queue. ShowTooltip shows its window at once. The other three
 * show methods initialise a window, schedule a delayed check and then enqueue the window, and each
 * check dequeues and shows the oldest waiting window. Init must run before any queued show method,
 * because it creates the queue.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core;
using DG.Tweening;
using Sound;
using Data.Localization;
using Data;

namespace UI.Tooltip
{
    public class TooltipManager : Singleton<TooltipManager>
    {
        [SerializeField]
        private UITooltip tooltipPrefab;
        [SerializeField]
        private UICashIncomeTooltip cashIncomeTooltipPrefab;
        [SerializeField]
        private UIFloatingTooltip uIFloatingTooltipPrefab;
        [SerializeField]
        private UIGatchaGroupTooltip gatchaGroupTooltipPrefab;

        /// <summary>
        /// Windows waiting to be shown, oldest first; each scheduled check removes at most one
        /// entry.
        /// </summary>
        private Queue<IToolTip> incomeTooltipsQueue;
        private Tween checkQueueDelayedCall;

        public void Init()
        {
            incomeTooltipsQueue = new Queue<IToolTip>();
        }

        public void ShowTooltip(string text, RectTransform rect)
        {
            SoundManager.Instance.PlaySound("cloud_information_open");
            var window = Instantiate(tooltipPrefab, UIManager.Instance.transform, false);
            window.Init(text, rect.position);
        }

        public void ShowIncomeTooltip(IncomeTooltipType type, string value, Sprite sprite = null)
        {
            var window = Instantiate(cashIncomeTooltipPrefab, UIManager.Instance.transform, false);
            window.Init(type, value, sprite);

            // The delay is one second per window still waiting, read before this window is
            // enqueued. Three calls in a row on an empty queue give delays of 0, 1 and 2 seconds,
            // so the windows appear one second apart. Windows already dequeued no longer count, so
            // a later call can be scheduled sooner than an earlier pending one.
            checkQueueDelayedCall = DOVirtual.DelayedCall(1f * incomeTooltipsQueue.Count, () => {
                CheckTooltipToShow();
            });
            // Enqueued after scheduling, so the count above excludes this window; even the
            // zero-delay callback runs on a later tween update and finds it.
            incomeTooltipsQueue.Enqueue(window);
        }

        public void ShowIncomeTooltipWithDuration(IncomeTooltipType type, string value, float duration, Sprite sprite = null)
        {
            var window = Instantiate(cashIncomeTooltipPrefab, UIManager.Instance.transform, false);
            // Same queueing as ShowIncomeTooltip; only the explicit display duration passed to the
            // window differs.
            window.Init(type, value, sprite, duration);

            checkQueueDelayedCall = DOVirtual.DelayedCall(1f * incomeTooltipsQueue.Count, () => {
                CheckTooltipToShow();
            });
            incomeTooltipsQueue.Enqueue(window);
        }

        public void ShowGatchaGroupTooltip(Data.GatchaRewardType type, Vector3 position)
        {
            SoundManager.Instance.PlaySound("cloud_information_open");
            var window = Instantiate(gatchaGroupTooltipPrefab, UIManager.Instance.transform, false);
            // Sibling index 0 under UIManager draws the window behind that parent's other UI
            // children.
            window.transform.SetSiblingIndex(0);
            // Each listed reward type selects its own localized group title; the window is queued
            // after the switch either way.
            switch (type)
            {
                case GatchaRewardType.Item:
                    window.Init(Locale.Get("gatcha_reward_group_item"), type, position);
                    break;
                case GatchaRewardType.Girl:
                    window.Init(Locale.Get("gatcha_reward_group_girl"), type, position);
                    break;
                case GatchaRewardType.Outfit:
                    window.Init(Locale.Get("gatcha_reward_group_outfit"), type, position);
                    break;
                case GatchaRewardType.Photo:
                    window.Init(Locale.Get("gatcha_reward_group_photo"), type, position);
                    break;
                case GatchaRewardType.Animation:
                    window.Init(Locale.Get("gatcha_reward_group_animated_photo"), type, position);
                    break;
            }

            checkQueueDelayedCall = DOVirtual.DelayedCall(1f * incomeTooltipsQueue.Count, () => {
                CheckTooltipToShow();
            });
            incomeTooltipsQueue.Enqueue(window);
        }

        public void ShowFloatingTooltip(string text, float duration = 3f)
        {
            SoundManager.Instance.PlaySound("cloud_information_open");
            var window = Instantiate(uIFloatingTooltipPrefab, UIManager.Instance.transform, false);
            window.transform.SetSiblingIndex(0);
            window.Init(text, duration);

            checkQueueDelayedCall = DOVirtual.DelayedCall(1f * incomeTooltipsQueue.Count, () => {
                CheckTooltipToShow();
            });
            incomeTooltipsQueue.Enqueue(window);
        }

        private void CheckTooltipToShow()
        {
            // The count check leaves an empty queue untouched instead of throwing on Dequeue.
            if (incomeTooltipsQueue.Count > 0)
            {
                incomeTooltipsQueue.Dequeue().Show();
            }
        }
    }
}
