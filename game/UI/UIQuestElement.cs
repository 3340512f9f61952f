/*
 * Shows one quest as a row: its localized title, first-goal progress text and bar, a reward list,
 * and either a take-reward button (complete) or a progress bar (any other state). Init stores the
 * QuestInfo that OnSkipQuest later reads, so Init must run before the skip button can be clicked.
 * Skipping prices the remaining progress of the first goal in hard currency, confirms through a
 * popup, then either claims the quest with the skip flag and sends an analytics event, or loops
 * through the crystal shop until the player can pay. InitRewards reuses a pool of reward elements
 * kept across Init calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using DG.Tweening;
using Server;
using Sound;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace UI
{
    public class UIQuestElement : MonoBehaviour
    {
        [SerializeField] private Button takeRewardButton;
        [SerializeField] private Image highlight;
        [SerializeField] private Text text;
        [SerializeField] private RectTransform rewardsTransform;
        [SerializeField] private UIQuestRewardElement questRewardElementPrefab;
        [SerializeField] private Button skipButton;
        [SerializeField] private UIProgressBar questProgressBar;
        [SerializeField] private Text progress;
        /// <summary>
        /// Per-reward step used by InitRewards, both to shift the reward container and to space the
        /// elements apart.
        /// </summary>
        [SerializeField] private Vector2 offset;
        [SerializeField] private Vector2 baseSizeDelta;
        /// <summary>
        /// Set by Init and read by OnSkipQuest when the skip button is clicked.
        /// </summary>
        private QuestInfo info;

        /// <summary>
        /// Reward element pool; it only grows, so its size is the largest reward count this row has
        /// shown.
        /// </summary>
        private List<UIQuestRewardElement> elements = new List<UIQuestRewardElement>();
        public void Init(QuestInfo info)
        {
            this.info = info;

            text.text = LocalizationManager.Instance.GetLocalizedText(info.TitleKey);
            
            // Listeners are cleared first so re-initialising a pooled row does not stack several
            // skip handlers on one click.
            skipButton.onClick.RemoveAllListeners();
            skipButton.onClick.AddListener(OnSkipQuest);

            // Only event quests can be skipped for hard currency.
            skipButton.gameObject.SetActive(info.Type == QuestType.Event);

            // Every state other than Complete is treated as in progress.
            if (info.CompleteState != QuestCompleteState.Complete)
            {
                questProgressBar.gameObject.SetActive(true);
                highlight.gameObject.SetActive(false);
                takeRewardButton.gameObject.SetActive(false);
                text.color = new Color(0.25490198f, 0.37254903f, 0.54509807f);
            }
            else
            {
                questProgressBar.gameObject.SetActive(false);
                highlight.gameObject.SetActive(true);
                takeRewardButton.gameObject.SetActive(true);
                // Cleared before adding so repeated Init calls on a complete quest claim the
                // reward once per click.
                takeRewardButton.onClick.RemoveAllListeners();
                text.color = Color.white;
                // The lambda captures the info passed to this call, not the field.
                takeRewardButton.onClick.AddListener(() =>
                {
                    QuestManager.Instance.TakeQuestReward(info.Id);
                });
            }

            // With no goals, both progress and goal show 0.
            progress.text = $"{(info.Goals.Count > 0 ? info.Goals[0].CurrentProgress: 0)}/{(info.Goals.Count > 0 ? info.Goals[0].GoalValue: 0)}";
            
            InitRewards(info.Rewards);

            // With no goals, or a GoalValue of 0, the bar shows empty.
            questProgressBar.SetProgress(info.Goals.Count > 0 && info.Goals[0].GoalValue > 0 ? (float)info.Goals[0].CurrentProgress / info.Goals[0].GoalValue : 0);
        }

        public void SetNewLabel(int id)
        {
            if(info!=null)
            {
                if(!gameObject.activeSelf) return;
            }
        }

        private void OnSkipQuest()
        {
            // Checked again here even though the button is hidden for other types, so a non-event
            // quest never reaches the pricing below.
            if(info.Type == QuestType.Event)
            {
                // Only the first goal is priced; a quest with no goals makes the skip button do
                // nothing.
                var goalInfo = info.Goals.FirstOrDefault();
                if(goalInfo!=null)
                {
                    // Cost is remaining progress times per-unit SkipCost, rounded up: goal 10,
                    // progress 7, SkipCost 1.5 gives ceil(4.5) = 5.
                    int skipCost = (int)Math.Ceiling((goalInfo.GoalValue - goalInfo.CurrentProgress) * goalInfo.SkipCost);

                    System.Action confirmAction = ()=>
                    {
                        // Balance is checked again on confirm because it may have changed since
                        // the cost was shown.
                        if (MainInterface.Instance.PlayerData.MainData.HardCurrency >= skipCost)
                        {
                            // The second argument true marks this claim as a skip, unlike the
                            // plain take-reward button.
                            QuestManager.Instance.TakeQuestReward(info.Id, true);
                            NewServerManager.Instance.SendEvent(new AnalyticSkipQuestData{quest_id = info.Id, s_crystals = skipCost});
                        }
                        else
                        {
                            // Recursive shop loop: reopens the shop until the player can pay or
                            // closes it through the cancel callback.
                            System.Action openShopAction = null;
                            openShopAction = ()=>
                            {
                                TooltipManager.Instance.ShowFloatingTooltip(string.Format(Locale.Get("not_enough_crystalls_description"), skipCost - MainInterface.Instance.PlayerData.MainData.HardCurrency),6);

                                // Opens the shop on its crystals tab, since the skip is priced in
                                // hard currency.
                                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 1, (shopConfirm)=>
                                    {
                                        if (MainInterface.Instance.PlayerData.MainData.HardCurrency >= skipCost)
                                        {
                                            QuestManager.Instance.TakeQuestReward(info.Id, true);
                                            NewServerManager.Instance.SendEvent(new AnalyticSkipQuestData{quest_id = info.Id, s_crystals = skipCost});
                                        }
                                        else
                                        {
                                            openShopAction();
                                        }
                                    }, (shopCancel) =>
                                    {
                                        
                                    });
                            };

                            openShopAction();
                        }
                    };
                    // The popup shows the cost computed above; cancelling it does nothing, and
                    // only confirming runs the balance check.
                    UIManager.Instance.PopupManager.ShowPopup(UIpopupType.SkipQuestPopup, new BuyPopupInfo
                    {
                        TitleKey= "skip_title",
                        DescriptionKey= "skip_description",
                        Cost = skipCost
                    }, 1, (confirm) =>
                    {
                        confirmAction();
                    }, (cancel) =>
                    {

                    });
                }
            }
        }

        private void InitRewards(List<QuestRewardInfo> rewards)
        {
            // Reset on every call so the multi-reward shift below does not pile up when a pooled
            // row is initialised again.
            rewardsTransform.anchoredPosition = Vector2.zero;

            // Reward elements are pooled: created only when more are needed, and extras are hidden
            // rather than destroyed.
            for (int i = 0; i < rewards.Count; i++)
            {
                if (i >= elements.Count)
                {
                    var el = Instantiate(questRewardElementPrefab, rewardsTransform, false);
                    elements.Add(el.GetComponent<UIQuestRewardElement>());
                }

                var item = elements[i];
                // Each element also receives the total reward count.
                item.Init(rewards[i], rewards.Count);
                item.gameObject.SetActive(true);
            }
            for (int i = rewards.Count; i < elements.Count; i++)
            {
                elements[i].gameObject.SetActive(false);
            }
            // A single reward leaves the container at zero and keeps its element where the pool
            // left it; the loop below only ever places element 0 at zero.
            if (rewards.Count > 1)
            {
                // Several rewards shift the container by offset * count/4 and space the elements
                // by -offset each, so with 4 rewards the group moves one offset while they spread
                // three offsets.
                rewardsTransform.anchoredPosition += offset * (rewards.Count / 4f);
                for (int i = 0; i < rewards.Count; i++)
                {
                    // Example: offset (10, 0) with 3 rewards shifts the container by (7.5, 0) and
                    // places the elements at x 0, -10 and -20.
                    elements[i].GetComponent<RectTransform>().anchoredPosition = Vector2.zero - offset * i;
                }
            }
        }
    }
}
