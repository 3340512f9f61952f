/*
 * Handles quest rewards and progress against the quest list in StaticData.Data.Quests, with the
 * server confirming each change. TakeQuestReward sends the claim to the server. Its callback runs
 * CheckQuestRewards, which feeds progress back into UpdateQuestProgress and opens reward popups,
 * then raises OnQuestsChanged, then shows either the final popup or the next-quest event and the
 * reward tooltips. Init ties OnQuestsChanged to CheckCompletedQuests, so every confirmed change
 * recounts the completed-quest badge. Photo rewards go through GetPhotoReward, which keeps
 * offering gallery expansion until the open photos fit the gallery size.
 */
using System.Linq;
using Core;
using Data;
using Data.Localization;
using Server;
using Sound;
using UI;
using UI.Tooltip;
using UnityEngine;

public class QuestManager : Singleton<QuestManager>
{
    public event System.Action OnQuestsChanged;
    public event System.Action<int?> OnNewQuestTaken;

    /// <summary>
    /// Counts completed quests once right away, because the event has not fired yet, then
    /// subscribes for later changes. Each call adds one more subscription.
    /// </summary>
    public void Init()
    {
        CheckCompletedQuests();

        OnQuestsChanged += CheckCompletedQuests;
    }

    /// <summary>
    /// isForce goes to the server unchanged. The error log runs only when the quest list itself is
    /// null; an unknown id with a loaded list returns without doing anything.
    /// </summary>
    public void TakeQuestReward(int questId, bool isForce=false)
    {
        if (StaticData.Data.Quests != null)
        {
            var quest = StaticData.Data.Quests.FirstOrDefault(x => x.Id == questId);
            if (quest != null)
            {
                // The sound plays before the server answers.
                SoundManager.Instance.PlaySound("quest_complete");

                // The callback receives the id of the next quest. CheckQuestRewards runs before
                // OnQuestsChanged, so meta-quest progress requests and reward popups are already
                // issued when listeners refresh.
                NewServerManager.Instance.TakeQuestReward(questId, isForce, (int? newQuestId) =>
                {
                    CheckQuestRewards(quest);

                    OnQuestsChanged?.Invoke();

                    // Finishing the closing quest returns before AnimateRewards, so it shows the
                    // ending popup and no reward tooltips.
                    if (quest.Id == StaticConsts.COMPLETE_ALL_QUESTS_QUEST_ID)
                    {
                        // если завершили последнее задание, показываем сообщение что это последнее
                        UIPopupManager.Instance.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo { TitleKey = "quests_ending_title", DescriptionKey = "quests_ending_description" }, 1);
                        return;
                    }
                    else
                    {
                        // A lifted comparison with null is false, so null does not return here.
                        // For example, -1 returns with no event and no tooltips, while null raises
                        // OnNewQuestTaken with null and then animates the rewards.
                        if (newQuestId < 0)
                            return;

                        OnNewQuestTaken?.Invoke(newQuestId);
                    }

                    AnimateRewards(quest);
                });
            }
        }
        else
        {
            Debug.LogErrorFormat("Quest map does not have quest with id = {0}", questId);
        }
    }

    /// <summary>
    /// Picks an icon for each reward and shows an income tooltip with the reward count. Hard
    /// currency uses "crystalls" and soft currency uses "money". Photo rewards, any other unlisted
    /// type, and items missing from the item catalog leave the sprite null and show nothing.
    /// </summary>
    public void AnimateRewards(QuestInfo quest)
    {
        quest.Rewards.ForEach(reward =>
        {
            Sprite iconSprite = null;
            switch (reward.Type)
            {
                case QuestRewardType.HardCurrency:
                    iconSprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("crystalls").GetResource();
                    break;
                case QuestRewardType.SoftCurrency:
                    iconSprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("money").GetResource();
                    break;
                case QuestRewardType.Item:
                    {
                        // IntParameter holds the item id for item rewards.
                        var itemInfo = StaticData.Data.Items.FirstOrDefault(x => x.Id == reward.IntParameter);
                        if (itemInfo != null)
                            iconSprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(itemInfo.IconResourceId).GetResource();
                    }
                    break;
                case QuestRewardType.Girl:
                    iconSprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("quest_new_girl").GetResource();
                    break;
            }

            if (iconSprite == null)
                return;

            TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, reward.Count.ToString(), iconSprite);
        });
    }

    /// <summary>
    /// Sends value unchanged for every matching goal of every in-progress quest, one server call
    /// per goal. Each acknowledgement raises OnQuestsChanged, so three matching goals cause three
    /// refreshes.
    /// </summary>
    public void UpdateQuestProgress(QuestGoalType type, int value, params object[] parameters)
    {
        if (StaticData.Data.Quests == null)
            return;

        // The query is lazy, so CompleteState is read while the loop runs.
        var quests = StaticData.Data.Quests.Where(x => x.CompleteState == QuestCompleteState.InProgress);

        foreach (var quest in quests)
        {
            var goals = quest.Goals.Where(x => x.Type == type);
            foreach (var goal in goals)
            {
                // CheckQuestGoal filters goals by their parameter string; goals that don't match
                // send nothing.
                if (goal == null || !CheckQuestGoal(goal, parameters))
                    continue;

                NewServerManager.Instance.UpdateQuestGoal(goal.Id, value, () =>
                {
                    OnQuestsChanged?.Invoke();
                });
            }
        }
    }
    
    /// <summary>
    /// The badge is cleared and then set, so it shows how many quests are in Complete state right
    /// now, e.g. 3 complete quests give 3.
    /// </summary>
    public void CheckCompletedQuests()
    {
        if (StaticData.Data.Quests == null)
            return;

        NewActivityManager.Instance.ClearActivityItem(ActivityType.NewQuest);
        NewActivityManager.Instance.SetActivityItem(ActivityType.NewQuest, StaticData.Data.Quests
            .Count(x => x.CompleteState == QuestCompleteState.Complete));
    }

    /// <summary>
    /// Maps a quest group to an icon resource name. Items and GirlUpgrade share one icon, and any
    /// group not listed falls back to "quest_other". Returns null when the resource is not found.
    /// </summary>
    public Sprite GetQuestIcon(QuestGroup questGroup)
    {
        string resourceName = "quest_other";
        switch (questGroup)
        {
            case QuestGroup.Daily:
                resourceName = "quest_daily";
                break;
            case QuestGroup.Date:
                resourceName = "quest_date";
                break;
            case QuestGroup.SuperDate:
                resourceName = "quest_super_date";
                break;
            case QuestGroup.Dialog:
                resourceName = "quest_dialog";
                break;
            case QuestGroup.OpenPhoto:
                resourceName = "quest_open_photo";
                break;
            case QuestGroup.Gifts:
                resourceName = "quest_gifts";
                break;
            case QuestGroup.Items:
            case QuestGroup.GirlUpgrade:
                resourceName = "quest_items";
                break;
            case QuestGroup.Other:
                resourceName = "quest_other";
                break;
            case QuestGroup.SpendHardCurrency:
                resourceName = "quest_spend_hard_currency";
                break;
            case QuestGroup.CompleteAllQuests:
                resourceName = "quest_complete_all_quests";
                break;
            case QuestGroup.UnlockZone:
                resourceName = "quest_unlock_zone";
                break;
            case QuestGroup.UpgradeUserSkill:
                resourceName = "quest_skill_upgrade";
                break;
            case QuestGroup.EventHalloween:
                resourceName = "quest_halloween";
                break;
            case QuestGroup.EventCasanova:
                resourceName = "quest_casanova";
                break;
            case QuestGroup.EventLovelace:
                resourceName = "quest_lovelace";
                break;
            case QuestGroup.EventDonjuan:
                resourceName = "quest_donjuan";
                break;
            default:
                resourceName = "quest_other";
                break;
        }

        var resource = ResourceManager.Instance.GetResource<BaseResourceData>(resourceName);
        if (resource == null)
            return null;
        
        return (Sprite)resource.GetResource();
    }

    /// <summary>
    /// Matches when the goal has no parameter string or when the caller passes no parameters.
    /// Otherwise only the first parameter counts: its ToString must equal the goal's Parameters
    /// exactly, e.g. item id 42 from a CollectItem update matches the goal string "42".
    /// </summary>
    private bool CheckQuestGoal(QuestGoalInfo info, params object[] parameters)
    {
        if (string.IsNullOrEmpty(info.Parameters))
            return true;
            
        if (parameters == null || parameters.Length == 0)
            return true;
            
        return parameters[0].ToString() == info.Parameters;
    }

    /// <summary>
    /// First records progress toward the two "complete all" meta-quests, then applies the effects
    /// of each reward.
    /// </summary>
    private void CheckQuestRewards(QuestInfo quest)
    {
        // A daily quest other than the main daily one counts toward CompleteAllDailyQuests. A
        // non-daily, non-event quest other than the closing one counts toward CompleteAllQuests. A
        // daily quest therefore adds to the daily counter only.
        if (quest.Id != StaticConsts.MAIN_DAILY_QUEST_ID && quest.IsDaily)
            UpdateQuestProgress(QuestGoalType.CompleteAllDailyQuests, 1);

        if (quest.Id != StaticConsts.COMPLETE_ALL_QUESTS_QUEST_ID && (!quest.IsDaily && quest.Type != QuestType.Event))
            UpdateQuestProgress(QuestGoalType.CompleteAllQuests, 1);
        
        foreach (var ri in quest.Rewards)
        {
            switch (ri.Type)
            {
                case QuestRewardType.Item:
                    var itemStaticData = StaticData.Data.Items.FirstOrDefault(i => i.Id == ri.IntParameter);
                    // An outfit reward first shows NewPhotoPopup for the girl and outfit found by
                    // item id, then opens PhotoPopup from that popup's callback.
                    if (itemStaticData != null && itemStaticData.Type == ItemType.Outfit)
                    {
                        GirlStaticData girl = null;
                        GirlOutfitInfo outfit = null;
                        StaticData.Data.GetGirlAndOutfitInfoByItemId(itemStaticData.Id, out outfit, out girl);

                        if (outfit != null && girl != null)
                        {
                            NewPhotoPopupData newPhotoData = new NewPhotoPopupData {girl = girl, outfitData = outfit, type = NewPhotoPopupType.outfit};

                            UIPopupManager.Instance.ShowPopup(UIpopupType.NewPhotoPopup, newPhotoData, 2, 
                                p =>
                                {
                                    UIPopupManager.Instance.ShowPopup(UIpopupType.PhotoPopup, newPhotoData);
                                });
                        }
                    }
                    // Every item reward, outfit or not, reports CollectItem progress with its
                    // count and with the item id as the goal parameter.
                    UpdateQuestProgress(QuestGoalType.CollectItem, ri.Count, ri.IntParameter);
                    break;
                case QuestRewardType.Photo:
                    {
                        // Both badges go up by 1 for every photo reward, even when the photo is
                        // missing from the catalog.
                        NewActivityManager.Instance.SetActivityItem(ActivityType.NewMessage, 1);
                        NewActivityManager.Instance.SetActivityItem(ActivityType.NewPhoto, 1);
                        
                        var photoData = StaticData.Data.Photos.FirstOrDefault(p => p.Id == ri.IntParameter);
                        if (photoData != null)
                        {
                            NewPhotoPopupData newPhotoData = new NewPhotoPopupData();
                            newPhotoData.photoData = photoData;
                            newPhotoData.type = NewPhotoPopupType.newPhoto;

                            GetPhotoReward(photoData);
                        }
                    }
                    break;
                case QuestRewardType.Girl:
                    {
                        var girlStaticData = StaticData.Data.Girls.FirstOrDefault(g => g.Id == ri.IntParameter);
                        if (girlStaticData != null)
                            UIPopupManager.Instance.ShowPopup(UIpopupType.NewGirlPopup, girlStaticData);
                    }
                    break;
                // Hard currency needs no client action here. Soft currency has no case and also
                // falls through with nothing done.
                case QuestRewardType.HardCurrency:
                    break;
            }
        }
    }
    
    /// <summary>
    /// Checks the gallery against the number of open photos. If the open photos exceed
    /// PhotoMaxCount, it offers to buy the missing slots and checks again after each successful
    /// purchase. Once they fit, it shows the new photo popup. For example, 12 open photos with a
    /// maximum of 10 ask for 2 slots.
    /// </summary>
    private void GetPhotoReward(PhotoStaticData newPhoto)
    {
        // Declared as null first so the lambda can call itself after a purchase, since a lambda
        // cannot refer to the variable it is being assigned to.
        System.Action checkAndBuyPhotoMemoryAction = null;
        checkAndBuyPhotoMemoryAction = () =>
        {
            var openedCount = StaticData.Data.Photos.Count(p => p.IsOpen);
            if (openedCount > MainInterface.Instance.PlayerData.MainData.PhotoMaxCount)
            {
                UIPopupManager.Instance.ShowPopup(UIpopupType.BuyGalleryPopup, new BuyPopupInfo()
                {
                    TitleKey = "resize_photogallery",
                    DescriptionKey = "resize_photogallery_with_count_description",
                    Cost = StaticData.Data.Consts.PhotoGalleryResizeCost,
                    Count = openedCount - MainInterface.Instance.PlayerData.MainData.PhotoMaxCount
                }, 1,
                 p =>
                {
                    // If nothing was selected, the popup closes and the new photo popup is not
                    // shown on this path.
                    var buyData = (p as UIBuyGalleryPopup).SelectedData;
                    if (buyData == null)
                        return;

                    // After the server confirms the new size, it sends "buyPhotoMemory" and reruns
                    // the gallery check, which either asks again or shows the photo.
                    System.Action buyAction = () =>
                    {
                        NewServerManager.Instance.UpdateGallerySize(buyData,
                            () =>
                            {
                                D2D.Send("buyPhotoMemory");
                                checkAndBuyPhotoMemoryAction?.Invoke();
                            });
                    };

                    // The balance check uses Profile from StaticData.
                    if (buyData.type == CurrencyType.Soft)
                    {
                        if (StaticData.Data.Profile.SoftCurrency >= buyData.price)
                        {
                            buyAction?.Invoke();
                        }
                        else
                        {
                            // Shows the shortage for 6 seconds, opens the cash shop and rechecks
                            // the balance in the shop callback. It buys when the balance is enough
                            // and otherwise reopens the shop, repeating until the balance is
                            // enough. With a price of 500 and 320 in MainData, the tooltip shows
                            // 180.
                            System.Action openShopAction = null;

                            openShopAction = () =>
                            {
                                TooltipManager.Instance.ShowFloatingTooltip(string.Format(Locale.Get("not_enough_cash_description"),
                                    buyData.price - MainInterface.Instance.PlayerData.MainData.SoftCurrency), 6.0f);

                                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Cash, 1,
                                    shopConfirm =>
                                    {
                                        if (StaticData.Data.Profile.SoftCurrency >= buyData.price)
                                            buyAction?.Invoke();
                                        else
                                            openShopAction?.Invoke();
                                    });
                            };

                            openShopAction?.Invoke();
                        }
                    }
                    else if (buyData.type == CurrencyType.Hard)
                    {
                        if (StaticData.Data.Profile.HardCurrency >= buyData.price)
                        {
                            buyAction?.Invoke();
                        }
                        else
                        {
                            System.Action openShopAction = null;

                            openShopAction = () =>
                            {
                                TooltipManager.Instance.ShowFloatingTooltip(string.Format(Locale.Get("not_enough_crystalls_description"),
                                    buyData.price - MainInterface.Instance.PlayerData.MainData.HardCurrency), 6.0f);

                                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 1,

                                    shopConfirm =>
                                    {
                                        if (StaticData.Data.Profile.HardCurrency >= buyData.price)
                                            buyAction?.Invoke();
                                        else
                                            openShopAction?.Invoke();
                                    });
                            };

                            openShopAction?.Invoke();
                        }
                    }
                });
            }
            else
            {
                // The girl comes from the first message that references this photo. She stays null
                // when there is no such message or no girl with that id.
                var message = StaticData.Data.Messages.FirstOrDefault(x => x.PhotoId == newPhoto.Id);
                GirlStaticData girl = null;
                if (message != null)
                {
                    girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == message.GirlId);
                }
                var newPhotoData = new NewPhotoPopupData()
                {
                    photoData = newPhoto,
                    type = NewPhotoPopupType.newPhoto,
                    girl = girl
                };
                
                // The first callback takes 1 off the NewPhoto badge and opens PhotoPopup; the
                // second does nothing.
                UIPopupManager.Instance.ShowPopup(UIpopupType.NewPhotoPopup, newPhotoData, 2,
                    p =>
                    {
                        NewActivityManager.Instance.SetActivityItem(ActivityType.NewPhoto, -1);
                        UIPopupManager.Instance.ShowPopup(UIpopupType.PhotoPopup, newPhotoData);
                    },
                    p => { }
                );
            }
        };
        
        // Starts the first check; later checks run only from purchase callbacks.
        checkAndBuyPhotoMemoryAction?.Invoke();
    }
}
