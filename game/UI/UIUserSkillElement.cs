/*
 * Displays one user skill row with its icon, title, level progress, next-upgrade cost and a
 * tooltip comparing the current and next upgrade values. Refresh derives all of this from
 * info.CurrentUpgrade and the Upgrades list, finding the next upgrade as the entry whose level is
 * CurrentUpgrade + 1. Buying sends the upgrade to the server, advances CurrentUpgrade locally and
 * refreshes. With too little soft currency, the cash shop reopens after each confirm until the
 * balance covers the cost.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Localization = Data.Localization;
using Server;
using Sound;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Inspector pairing of a skill type with the sprite used for its progress bar fill.
    /// </summary>
    [System.Serializable]
    public class UIUserSkillProgressBarColor
    {
        public UserSkillType Type;
        public Sprite Sprite;
    }

    public class UIUserSkillElement : MonoBehaviour
    {
        [SerializeField]
        private Image skillIcon;
        [SerializeField]
        private LocalizedText skillTitle;
        [SerializeField]
        private UIProgressBar skillProgressBar;
        [SerializeField]
        private Text skillProgressText;
        [SerializeField]
        private Button upgradeButton;
        [SerializeField]
        private UITooltipButton tooltipButton;
        [SerializeField]
        private Text skillCostText;
        [SerializeField]
        private Image progressBarImage;
        [SerializeField]
        private List<UIUserSkillProgressBarColor> progressBarColors;

        /// <summary>
        /// StaticData entry held by reference, so setting CurrentUpgrade in the buy action changes
        /// that entry itself.
        /// </summary>
        private UserSkillStaticData info;
        /// <summary>
        /// Upgrade at level CurrentUpgrade + 1, or null at max level. Each Refresh recomputes it,
        /// and the click handler reads it.
        /// </summary>
        private UserSkillUpgrade nextUpgrade;

        public void Init(UserSkillStaticData info)
        {
            this.info = info;
            if (info != null)
            {
                skillTitle.SetLocalizationKey(info.TitleKey);
                skillIcon.sprite = (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(info.SkillIconId).GetResource();
            }
            // If no colour entry matches the skill type, the prefab's own sprite is kept.
            var progressBarColor = progressBarColors.FirstOrDefault(x => x.Type == info.Type);
            if (progressBarColor != null)
            {
                progressBarImage.sprite = progressBarColor.Sprite;
            }
            Refresh();
            // Listeners are cleared first so that re-initialising a row does not stack upgrade
            // handlers.
            upgradeButton.onClick.RemoveAllListeners();
            upgradeButton.onClick.AddListener(OnUpgradeButtonClick);
        }

        private void Refresh()
        {
            // Upgrades are matched by level value, not by list index: CurrentUpgrade 2 looks for
            // the entry with Level 3.
            nextUpgrade = info.Upgrades.FirstOrDefault(x => x.Level == info.CurrentUpgrade + 1);
            skillCostText.color = Color.white;

            if (nextUpgrade != null)
            {
                skillCostText.text = nextUpgrade.UpgradeCost.ToString();
                upgradeButton.interactable = true;

                skillProgressText.text = string.Format("{0}/{1}", info.CurrentUpgrade, info.Upgrades.Count);
                // Progress is the current level over the upgrade count, so level 2 of 5 upgrades
                // shows 2/5 and a 0.4 bar.
                skillProgressBar.SetProgress(info.CurrentUpgrade / (float)info.Upgrades.Count);
            }
            else
            {
                skillProgressBar.SetProgress(1);
                skillProgressText.text = "Max";
                skillCostText.text = "Max";
                upgradeButton.interactable = false;
            }

            // When no entry matches the current level, zeros are passed as the current multiplier
            // and modifier.
            var currentUpgrade = info.Upgrades.FirstOrDefault(x => x.Level == info.CurrentUpgrade);
            if (currentUpgrade != null)
            {
                if (nextUpgrade != null)
                {

                    tooltipButton.SetTooltipId(info.TooltipKey, currentUpgrade.ScoreMultiplyer, currentUpgrade.ExtraModifier, nextUpgrade.ScoreMultiplyer, nextUpgrade.ExtraModifier, "\n");
                }
                else
                {
                    tooltipButton.SetTooltipId(info.TooltipMaxKey, currentUpgrade.ScoreMultiplyer, currentUpgrade.ExtraModifier, "\n");
                }
            }
            else
            {
                tooltipButton.SetTooltipId(info.TooltipKey, 0, 0, nextUpgrade.ScoreMultiplyer, nextUpgrade.ExtraModifier, "\n");
            }
        }

        private void OnUpgradeButtonClick()
        {
            // The purchase is wrapped in an Action so the direct path and the retry after the shop
            // run the same code.
            var buyAction = new System.Action(()=>
            {
                Singleton<SoundManager>.Instance.PlaySound("skill_up");
				Singleton<NewServerManager>.Instance.SendEvent(new AnalyticUpgradeUserSkillData{upgrade_level = nextUpgrade.Level, s_soft = nextUpgrade.UpgradeCost, skill_id = (int)info.Type});
                Singleton<NewServerManager>.Instance.UpgradeUserSkill(info.Id);

                Singleton<TooltipManager>.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, (-nextUpgrade.UpgradeCost).ToString(), (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("money").GetResource());
                // The level is advanced locally right after the server request, so Refresh then
                // picks up the following upgrade.
                info.CurrentUpgrade = nextUpgrade.Level;
                Refresh();
                D2D.CreateCustom().Add("type", Localization.Locale.GetDefault(info.TitleKey)).Send("upgradeSkill");
            });
            // Affordability is checked against soft currency before any server call is made.
            if (Singleton<MainInterface>.Instance.PlayerData.MainData.SoftCurrency >= nextUpgrade.UpgradeCost)
            {
                buyAction.Invoke();
            }
            else
            {
                // The variable is declared as null first so the lambda can refer to itself and
                // reopen the shop.
                System.Action openShopAction = null;
                openShopAction = new System.Action(()=> {

                    // The shortfall shown is the cost minus the current balance, so a cost of 500
                    // with 320 held shows 180.
                    Singleton<TooltipManager>.Instance.ShowFloatingTooltip(string.Format(Localization.Locale.Get("not_enough_cash_description"), nextUpgrade.UpgradeCost - Singleton<MainInterface>.Instance.PlayerData.MainData.SoftCurrency));
                    Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Cash, 1, confirmS =>
                    {
                        // After the shop popup confirms, the balance is checked again: if it is
                        // enough the purchase goes through, otherwise the shop opens again.
                        if (Singleton<MainInterface>.Instance.PlayerData.MainData.SoftCurrency >= nextUpgrade.UpgradeCost)
                            buyAction.Invoke();
                        else openShopAction.Invoke();
                    });
                });

                openShopAction.Invoke();
            }
        }
    }
}
