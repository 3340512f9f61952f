/*
 * Shows one gem-type skill upgrade for a girl and runs its purchase, either with collected items
 * or with hard currency that covers the missing items. Init stores the girl and a completion
 * callback, fills the gem title and icon, wires the buttons and calls Refresh. Refresh recomputes
 * the current and next Upgrade entries into shared fields that the click handlers then read. Each
 * purchase first changes the local item count, currency and level. It then asks the server to
 * upgrade, and in the server callback shows feedback, reports analytics and quests, refreshes and
 * invokes the stored callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using Server;
using Sound;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIGirlUpgrade : MonoBehaviour
    {
        /// <summary>
        /// Selects which of the girl's GemUpgrades this panel shows, which Gem supplies the title
        /// and icon, and which progress bar color is used.
        /// </summary>
        [SerializeField] public GemType gem_type;

        [SerializeField] private Image gemIcon;

        [SerializeField] private LocalizedText title;

        [SerializeField] private List<Image> upgradeLevels;

        [SerializeField] private Image itemToUpgrade;

        [SerializeField] private Text nextLevelText;

        [SerializeField] private Button upgradeButton;
        
        [SerializeField] private Button upgradeButtonForCrystals;

        [SerializeField] private Text upgradeButtonText;
        [SerializeField] private Text upgradeButtonForCrystalsText;

        [SerializeField] private Text maxGradeText;

        [SerializeField] private UITooltipButton tooltip;
        /// <summary>
        /// Tooltip key used while a next level exists; tooltipMaxId is used once the skill has no
        /// next level.
        /// </summary>
        [SerializeField] private string tooltipId;
        [SerializeField] private string tooltipMaxId;
        [SerializeField] private Button tooltipButton;

        [SerializeField] private UIProgressBar itemsProgressBar;
        [SerializeField] private Image progressBarImage;

        [SerializeField] private Image defaultBackground;
        [SerializeField] private Image completedBackground;

        /// <summary>
        /// Looked up by gem_type in Init; if no entry matches, the progress bar keeps its current
        /// sprite.
        /// </summary>
        [SerializeField] private List<UIGirlUpgradeProgressBarColor> progressBarColors;

        private GirlStaticData girl;
        private ItemStaticData item;
        /// <summary>
        /// Set by Refresh and also changed by the click handlers, which raise CurrentUpgradeLevel
        /// before the server replies.
        /// </summary>
        private GirlUpgrade currentUpgrade;
        /// <summary>
        /// Upgrade entry whose level is one above the current level; null means the skill is at its
        /// maximum level.
        /// </summary>
        private Upgrade nextUpgradeLevel;
        /// <summary>
        /// Upgrade entry for the current level; Refresh uses it only to pick the item icon when no
        /// next level exists.
        /// </summary>
        private Upgrade courentUpgradeLevel;

        /// <summary>
        /// Invoked after a successful server upgrade, following the panel's own Refresh.
        /// </summary>
        private Action callback;
        
        /// <summary>
        /// girl must be assigned before Refresh, because Refresh reads girl.GemUpgrades; listeners
        /// are added after the first Refresh, and each call adds another listener to each button.
        /// </summary>
        public void Init(GirlStaticData girl, Action callback)
        {
            this.girl = girl;
            this.callback = callback;

            // Missing gem metadata leaves the title and icon unchanged and is not an error.
            var gem = StaticData.Data.Gems.FirstOrDefault(x => x.Type == gem_type);
            if (gem != null)
            {
                this.title.SetLocalizationKey(gem.TitleLocalizationKey);
                this.gemIcon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(gem.IconResourceId)
                    .GetResource();
            }

            Refresh();

            upgradeButton.onClick.AddListener(OnUpgradeButtonClick);
            tooltipButton.onClick.AddListener(OnItemClick);
            upgradeButtonForCrystals.onClick.AddListener(OnUpgradeButtonForCrystals);

            var progressBarColor = progressBarColors.FirstOrDefault(x => x.Type == gem_type);
            if (progressBarColor != null)
            {
                progressBarImage.sprite = progressBarColor.Sprite;
            }
        }

        public void Refresh()
        {
            // The girl is expected to have a GemUpgrade for this gem_type; the next lines read it
            // directly.
            currentUpgrade = girl.GemUpgrades.FirstOrDefault(x => x.UpgradeType == this.gem_type);
            
            // Example: at CurrentUpgradeLevel 2, the next entry is the one with UpgradeLevel 3 and
            // the current entry is the one with UpgradeLevel 2.
            nextUpgradeLevel = currentUpgrade.Upgrades.FirstOrDefault(x => x.UpgradeLevel == currentUpgrade.CurrentUpgradeLevel + 1);
            courentUpgradeLevel = currentUpgrade.Upgrades.FirstOrDefault(x => x.UpgradeLevel == currentUpgrade.CurrentUpgradeLevel);
            
            if (nextUpgradeLevel != null)
            {
                this.upgradeButton.gameObject.SetActive(true);
                this.upgradeButton.interactable = true;
                this.itemToUpgrade.gameObject.SetActive(true);
                this.itemsProgressBar.gameObject.SetActive(true);

                this.defaultBackground.gameObject.SetActive(true);
                this.completedBackground.gameObject.SetActive(false);
                this.maxGradeText.gameObject.SetActive(false);

                // The item required for the next level also becomes the field that OnItemClick and
                // the purchase handlers use.
                item = StaticData.Data.Items.FirstOrDefault(x => x.Id == nextUpgradeLevel.ItemId);

                if (item != null)
                {
                    this.itemToUpgrade.sprite = (Sprite)ResourceManager.Instance
                        .GetResource<BaseResourceData>(item.IconResourceId).GetResource();
                    // Example: owning 4 of 10 required items shows "4/10" and a bar filled to 0.4;
                    // the float cast keeps the integer division from giving 0.
                    this.nextLevelText.text = $"{item.Count}/{nextUpgradeLevel.ItemCounts}";
                    this.itemsProgressBar.SetProgress((item.Count / (float)nextUpgradeLevel.ItemCounts));

                    // When items are short, the item button is disabled and the crystal price is
                    // shown: 6 missing items cost 6 × COLLECTABLE_ITEM_COST.
                    if (item.Count < nextUpgradeLevel.ItemCounts)
                    {
                        this.upgradeButton.interactable = false;

                        this.upgradeButtonForCrystalsText.text = ((nextUpgradeLevel.ItemCounts - item.Count) * StaticConsts.COLLECTABLE_ITEM_COST).ToString();
                    }
                }
                
                this.upgradeButtonText.GetComponent<LocalizedText>().SetLocalizationKey("upgrade_button");
                // Exactly one purchase button stays visible: items when enough are owned, crystals
                // otherwise.
                this.upgradeButton.gameObject.SetActive(item.Count >= nextUpgradeLevel.ItemCounts);
                this.upgradeButtonForCrystals.gameObject.SetActive(item.Count < nextUpgradeLevel.ItemCounts);
            }
            else
            {
                // At the maximum level both purchase buttons are hidden, and the bar is shown full
                // with the max grade label.
                this.upgradeButton.gameObject.SetActive(false);
                this.itemToUpgrade.gameObject.SetActive(true);
                this.nextLevelText.gameObject.SetActive(false);
                this.upgradeButtonForCrystals.gameObject.SetActive(false);

                this.defaultBackground.gameObject.SetActive(false);
                this.completedBackground.gameObject.SetActive(true);

                this.upgradeButtonText.GetComponent<LocalizedText>().SetLocalizationKey("upgrade_button_max");
                this.upgradeButton.interactable = false;

                this.itemsProgressBar.gameObject.SetActive(true);
                this.itemsProgressBar.SetProgress(1f);
                this.maxGradeText.gameObject.SetActive(true);

                // This runs on every Refresh that finds no next level, not only right after the
                // final upgrade.
                QuestManager.Instance.UpdateQuestProgress(QuestGoalType.FullUpgradeGirlSkill, 1);
                
                // With no next level, the icon comes from the current level's item so the panel
                // still shows which item the skill used.
                item = StaticData.Data.Items.FirstOrDefault(x => x.Id == courentUpgradeLevel.ItemId);
                
                this.itemToUpgrade.sprite = (Sprite)ResourceManager.Instance
                    .GetResource<BaseResourceData>(item.IconResourceId).GetResource();
            }
            
            // Icons are indexed from 1 so that level N fills icon N-1; at level 2 with five icons,
            // the first two get the filled sprite.
            for (int i = 1; i <= this.upgradeLevels.Count; i++)
            {
                if (i <= currentUpgrade.CurrentUpgradeLevel)
                {
                    this.upgradeLevels[i - 1].sprite = (Sprite)ResourceManager.Instance
                        .GetResource<BaseResourceData>("fill_upgrade_icon").GetResource();
                }
                else
                {
                    this.upgradeLevels[i - 1].sprite = (Sprite)ResourceManager.Instance
                        .GetResource<BaseResourceData>("empty_upgrade_icon").GetResource();
                }
            }

            // This recomputes the same entry as courentUpgradeLevel; together with
            // nextUpgradeLevel it chooses one of three tooltip forms.
            var currentUpgradeLevel =
                currentUpgrade.Upgrades.FirstOrDefault(x => x.UpgradeLevel == currentUpgrade.CurrentUpgradeLevel);

            if (currentUpgradeLevel != null && nextUpgradeLevel != null)
            {
                // ScoreFactor is turned into a percentage bonus: 1.25 gives 25; the tooltip
                // receives the current bonus, the next bonus and a newline argument.
                tooltip.SetTooltipId(tooltipId, new object[]
                {
                    currentUpgradeLevel.ScoreFactor * 100.0f - 100,
                    nextUpgradeLevel.ScoreFactor * 100.0f - 100,
                    "\n"
                });
            }
            else if (currentUpgradeLevel != null)
            {
                // At the maximum level only the current bonus is passed, with the max tooltip key.
                tooltip.SetTooltipId(tooltipMaxId, new object[]
                {
                    currentUpgradeLevel.ScoreFactor * 100.0f - 100,
                    "\n"
                });
            }
            else
            {
                // With no entry for the current level, for example level 0, the current bonus is
                // given as 0.
                tooltip.SetTooltipId(tooltipId, new object[]
                {
                    0,
                    nextUpgradeLevel.ScoreFactor * 100.0f - 100,
                    "\n"
                });
            }
        }

        /// <summary>
        /// Uses the item field last set by Refresh or a purchase handler.
        /// </summary>
        private void OnItemClick()
        {
            #region Show tooltip

            // Collects every zone whose rewards include this item, so the tooltip can show where
            // the item drops.
            var zones = StaticData.Data.Zones.Where(zone =>
                zone.ZoneRewards.FirstOrDefault(reward => reward.ItemId == item.Id) != null).ToList();
            var tooltipText = zones.GetStringForTooltip();
            // If no zone gives the item, the tooltip shows only the item's localized title.
            if (tooltipText != "")
            {
                tooltipText = LocalizationManager.Instance.GetLocalizedText(item.TitleKey) + "\n" + tooltipText;
            }
            else
            {
                tooltipText = LocalizationManager.Instance.GetLocalizedText(item.TitleKey);
            }

            TooltipManager.Instance.ShowTooltip(tooltipText, tooltipButton.GetComponent<RectTransform>());

            #endregion
        }

        private void OnUpgradeButtonClick()
        {
            // The item is looked up again so the count check uses the value at click time, not the
            // value from the last Refresh. A level already raised by an earlier click, before the
            // server callback refreshes the panel, is not bought again.
            item = StaticData.Data.Items.FirstOrDefault(x => x.Id == nextUpgradeLevel.ItemId);
            
            // The item and its level are applied locally before the server request, so the panel
            // reflects the purchase without waiting for the reply.
            if (item != null && item.Count >= nextUpgradeLevel.ItemCounts && currentUpgrade.CurrentUpgradeLevel < nextUpgradeLevel.UpgradeLevel)
            {
                item.Count -= nextUpgradeLevel.ItemCounts;
                currentUpgrade.CurrentUpgradeLevel = nextUpgradeLevel.UpgradeLevel;
                
                SoundManager.Instance.PlaySound("girl_upgrade");

                // false marks this as an item purchase rather than a crystal purchase.
                NewServerManager.Instance.UpgradeGirlSkill(this.girl.Id, (int)currentUpgrade.UpgradeType, false, () =>
                {
                    // The tooltip, analytics and quest calls read nextUpgradeLevel before
                    // this.Refresh reassigns it, so they report the level just bought.
                    TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value,
                        (-nextUpgradeLevel.ItemCounts).ToString(),
                        (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(item.IconResourceId)
                            .GetResource());
                
                    NewServerManager.Instance.SendEvent(new AnalyticUpgradeGirlSkillData()
                    {
                        girl_id = this.girl.Id,
                        gem_type = (int) this.gem_type,
                        item_id = this.nextUpgradeLevel.ItemId,
                        item_count = this.nextUpgradeLevel.ItemCounts,
                        s_crystals = 0,
                        upgrade_level = nextUpgradeLevel.UpgradeLevel,
                        for_crystal = false
                    });
                    
                    Gem girlGem = StaticData.Data.Gems.FirstOrDefault(x => x.Type == this.gem_type);

                    if (girlGem != null)
                    {
                        D2D.CreateCustom()
                            .Add("girl", LocalizationManager.Instance.GetLocalizedTextByDefault(this.girl.Name))
                            .Add("type", LocalizationManager.Instance.GetLocalizedTextByDefault(girlGem.TitleLocalizationKey))
                            .Send("upgradeGirlSkill");
                    }

                    QuestManager.Instance.UpdateQuestProgress(QuestGoalType.SpendItems, nextUpgradeLevel.ItemCounts,
                        nextUpgradeLevel.ItemId);
                
                    // Refresh runs before callback so the panel is current when the caller reacts.
                    this.Refresh();
                
                    if (callback != null)
                        callback.Invoke();
                });
            }
        }
        
        /// <summary>
        /// Pays with crystals for the items still missing, using all owned items toward the level.
        /// </summary>
        private void OnUpgradeButtonForCrystals()
        {
            // A level already raised by an earlier click, before the server callback refreshes
            // the panel, is not bought again.
            if (currentUpgrade.CurrentUpgradeLevel >= nextUpgradeLevel.UpgradeLevel)
                return;

            item = StaticData.Data.Items.FirstOrDefault(x => x.Id == nextUpgradeLevel.ItemId);
            
            var hardCurrency = StaticData.Data.Profile.HardCurrency;
            // Example: requiring 10 items and owning 4 costs 6 × COLLECTABLE_ITEM_COST crystals.
            var hardToNextLevel = (nextUpgradeLevel.ItemCounts - item.Count) * StaticConsts.COLLECTABLE_ITEM_COST;

            if (hardCurrency >= hardToNextLevel)
            {
                // The owned count is saved before it is zeroed; the server callback uses it for
                // the quest and computes the crystal-covered amount for analytics.
                var spentItems = item.Count;
                item.Count -= item.Count;
                StaticData.Data.Profile.HardCurrency -= hardToNextLevel;
                currentUpgrade.CurrentUpgradeLevel = nextUpgradeLevel.UpgradeLevel;
                
                // true marks the upgrade as paid with crystals.
                NewServerManager.Instance.UpgradeGirlSkill(this.girl.Id, (int)currentUpgrade.UpgradeType, true, () =>
                {
                    TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, (-hardToNextLevel).ToString(),
                        (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("crystalls").GetResource());
                    
                    // item_count reports only the items covered by crystals, that is the required
                    // count minus the items the player owned.
                    NewServerManager.Instance.SendEvent(new AnalyticUpgradeGirlSkillData()
                    {
                        girl_id = this.girl.Id,
                        gem_type = (int) this.gem_type,
                        item_id = this.nextUpgradeLevel.ItemId,
                        item_count = (this.nextUpgradeLevel.ItemCounts - spentItems),
                        s_crystals = hardToNextLevel,
                        upgrade_level = nextUpgradeLevel.UpgradeLevel,
                        for_crystal = true
                    });

                    Gem girlGem = StaticData.Data.Gems.FirstOrDefault(x => x.Type == this.gem_type);

                    if (girlGem != null)
                    {
                        D2D.CreateCustom()
                            .Add("girl", LocalizationManager.Instance.GetLocalizedTextByDefault(this.girl.Name))
                            .Add("type", LocalizationManager.Instance.GetLocalizedTextByDefault(girlGem.TitleLocalizationKey))
                            .Send("upgradeGirlSkill");
                    }

                    QuestManager.Instance.UpdateQuestProgress(QuestGoalType.SpendItems, spentItems,
                        item.Id);
                    
                    this.Refresh();
                
                    if (callback != null)
                        callback.Invoke();
                });
            }
            else
            {
                // Declared as null first so the lambda can refer to itself and reopen the shop.
                Action openShopAction = null;

                openShopAction = () =>
                {
                    // The shortfall shown here is computed from MainInterface's player data, not
                    // from StaticData.Data.Profile.
                    TooltipManager.Instance.ShowFloatingTooltip(
                        string.Format(Locale.Get("not_enough_crystalls_description"),
                            hardToNextLevel - MainInterface.Instance.PlayerData.MainData.HardCurrency), 6.0f);

                    UIManager.Instance.PopupManager.ShowPopup(
                        UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 1,
                        shopConfirm =>
                        {
                            // After the shop closes, the purchase is retried if the balance now
                            // covers the cost captured in this call; otherwise the shop opens
                            // again.
                            if (MainInterface.Instance.PlayerData.MainData.HardCurrency >= hardToNextLevel)
                            {
                                OnUpgradeButtonForCrystals();
                            }
                            else
                            {
                                openShopAction();
                            }
                        });
                };

                openShopAction();
            }
        }
    }
}
