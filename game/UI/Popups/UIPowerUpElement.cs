/*
 * Drives one power-up slot of the start-match popup. Init finds the item whose PowerUpType matches
 * the slot, fills in cost, currency icon, picture, tooltip and lock, and wires the two buttons.
 * While enabled, Refresh follows OnMainDataChanged to keep the owned count and selected frame in
 * step with player data. A click toggles the item's bits in SelectedPowerUp when it is owned. With
 * none owned, a click buys it with soft or hard currency, reopening the shop until the balance
 * suffices, or through a rewarded ad. Both steps happen only if the current mode allows the item.
 */
using Ads;
using Core;
using Data;
using Data.Localization;
using DG.Tweening;
using Game.Match3;
using Server;
using Sound;
using System;
using System.Linq;
using UI.Popups;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popups
{
    public class UIPowerUpElement : MonoBehaviour
    {
        [SerializeField]
        private PowerUpType powerUpType;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private Text count;

        [SerializeField]
        private Text cost;

        [SerializeField]
        private Image costCurrencyIcon;

        [SerializeField]
        private Image activeCell;

        [SerializeField]
        private Button buyItemButton;

        [SerializeField]
        private Image buyButtonRaycastImage;

        [SerializeField]
        private Button activatePowerUpButton;

        [SerializeField]
        private UITooltipButton tooltipButton;

        [SerializeField]
        private GameObject lockSprite;

        /// <summary>
        /// Stays null when no item matches powerUpType, and in that case Init also leaves the
        /// buttons unwired.
        /// </summary>
        private ItemStaticData info;

        /// <summary>
        /// Match mode from Init, checked against the item's PowerUpUsage before selecting or
        /// buying.
        /// </summary>
        private MatchGameMode mode;

        /// <summary>
        /// Gives a slot drawn without a prefab its power-up type, before Init.
        /// </summary>
        public void SetPowerUpType(PowerUpType type)
        {
            powerUpType = type;
        }

        public void Init(MatchGameMode mode)
        {
            this.mode = mode;
            // The Flirt skill's current upgrade scales the tooltip figure below.
            UserSkillStaticData userSkillStaticData = StaticData.Data.GetUserSkill(UserSkillType.Flirt);
            ItemStaticData itemStaticData = StaticData.Data.Items.FirstOrDefault(x => x.PowerUpType == powerUpType);
            if (itemStaticData != null)
            {
                info = itemStaticData;
            }
            else
            {
                return;
            }

            cost.text = info.Cost.ToString();
            // A currency type outside these three cases leaves the icon sprite unchanged.
            switch (info.CostCurrencyType)
            {
                case CurrencyType.Soft:
                    costCurrencyIcon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("money").GetResource();
                    break;
                case CurrencyType.Hard:
                    costCurrencyIcon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("crystalls").GetResource();
                    break;
                case CurrencyType.Ads:
                    costCurrencyIcon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("ads_currency").GetResource();
                    break;
            }

            icon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(info.IconResourceId).GetResource();
            activeCell.gameObject.SetActive(value: false);
            // Listeners are cleared first so repeated Init calls do not toggle or buy twice on one click.
            buyItemButton.onClick.RemoveAllListeners();
            buyItemButton.onClick.AddListener(OnBuyItemButtonClick);
            activatePowerUpButton.onClick.RemoveAllListeners();
            activatePowerUpButton.onClick.AddListener(OnPowerUpActivateButtonClick);
            if (userSkillStaticData != null)
            {
                // The upgrade whose Level equals CurrentUpgrade. It is null when none matches,
                // which keeps the base figure.
                UserSkillUpgrade userSkillUpgrade = userSkillStaticData.Upgrades.FirstOrDefault(x => x.Level == userSkillStaticData.CurrentUpgrade);
                
                int tooltipValue = 0;

                // Base points per title key; any other key leaves 0.
                switch(info.TitleKey) {
                    case "power_up_0": tooltipValue = StaticConsts.POWER_UP_0_POINTS; break;
                    case "power_up_1": tooltipValue = StaticConsts.POWER_UP_1_POINTS; break;
                    case "power_up_2": tooltipValue = StaticConsts.POWER_UP_2_POINTS; break;
                    case "ads_power_up": tooltipValue = StaticConsts.ADS_POWER_UP_POINTS; break;
                }

                float extraModifier = (userSkillUpgrade == null) ? 1f : userSkillUpgrade.ExtraModifier;

                // A modifier of exactly 1 means no bonus; any other value is a percentage.
                // Example: ExtraModifier 20 on a base of 10 gives (20/100 + 1) * 10 = 12.
                tooltipButton.SetTooltipId(info.TitleKey + "_tooltip_mod", (extraModifier != 1) ? (extraModifier / 100 + 1) * tooltipValue : tooltipValue);
                                
            }

            // The lock shows exactly when the click handlers would refuse the item: a
            // SuperDate-only item outside SuperGame, or, inside SuperGame, an item that is neither
            // All nor SuperDate. Example: a SuperDate item in Game mode is locked, while an All
            // item never is.
            if (lockSprite != null)
                lockSprite.SetActive(info.PowerUpUsage != PowerUpUsageType.All && (mode != MatchGameMode.SuperGame || info.PowerUpUsage != PowerUpUsageType.SuperDate) && (mode == MatchGameMode.SuperGame || info.PowerUpUsage == PowerUpUsageType.SuperDate));

            Refresh();
        }

        private void OnPowerUpActivateButtonClick()
        {
            // Allowed when the item is usable everywhere, is SuperDate-only in SuperGame, or is
            // not SuperDate-only outside SuperGame.
            if (info.PowerUpUsage == PowerUpUsageType.All || (mode == MatchGameMode.SuperGame && info.PowerUpUsage == PowerUpUsageType.SuperDate) || (mode != MatchGameMode.SuperGame && info.PowerUpUsage != PowerUpUsageType.SuperDate))
            {
                // SelectedPowerUp is a bit set: if all of the item's bits are on they are cleared,
                // otherwise they are set. Example: selection A|B with item B becomes A, and
                // selection A with item B becomes A|B.
                if ((MainInterface.Instance.PlayerData.MainData.SelectedPowerUp & info.PowerUpType) == info.PowerUpType)
                {
                    MainInterface.Instance.PlayerData.MainData.SelectedPowerUp &= ~info.PowerUpType;
                }
                else
                {
                    MainInterface.Instance.PlayerData.MainData.SelectedPowerUp |= info.PowerUpType;
                }

                // Announces the changed selection to the player data's listeners.
                MainInterface.Instance.PlayerData.MainData.InvokeDataChanged();
            }
            else
            {
                TooltipManager.Instance.ShowFloatingTooltip(Locale.Get("avaliable_not_in_super_date"));
            }
        }

        /// <summary>
        /// Subscribing on enable and unsubscribing in both OnDisable and OnDestroy keeps at most
        /// one Refresh handler per slot.
        /// </summary>
        private void OnEnable()
        {
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged += Refresh;
        }

        private void OnDisable()
        {
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged -= Refresh;
        }

        private void OnDestroy()
        {
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged -= Refresh;
        }

        private void Refresh()
        {
            // A slot that no item matched, or that is not initialised yet, has nothing to show.
            if (base.gameObject == null || info == null)
            {
                return;
            }

            buyButtonRaycastImage.raycastTarget = true;
            // The count badge is hidden at zero, which is also when a click buys instead of
            // selecting.
            if (info.Count > 0)
            {
                count.gameObject.SetActive(value: true);
                count.text = info.Count.ToString();
            }
            else
            {
                count.gameObject.SetActive(value: false);
            }

            if ((MainInterface.Instance.PlayerData.MainData.SelectedPowerUp & info.PowerUpType) == info.PowerUpType)
            {
                activeCell.gameObject.SetActive(value: true);
            }
            else
            {
                activeCell.gameObject.SetActive(value: false);
            }
        }

        private void BuySoft()
        {
            // data is read again inside the shop callback, so that check sees any currency bought
            // meanwhile.
            Maindata data = MainInterface.Instance.PlayerData.MainData;
            // The purchase request goes to the server. Refresh, selecting the item, analytics and
            // the DevToDev event wait for its callback.
            Action buyAction = delegate
            {
                SoundManager.Instance.PlaySound("buy");
                TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, (-info.Cost).ToString(), (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("money").GetResource());
                NewServerManager.Instance.PurchaseItem(info.Id, 1, delegate
                {
                    Refresh();
                    // OnPowerUpActivateButtonClick toggles, so this selects the bought item only
                    // if it was not already selected.
                    OnPowerUpActivateButtonClick();
                    NewServerManager.Instance.SendEvent(new AnalyticPurchaseItemData
                    {
                        item_id = info.Id,
                        item_count = 1,
                        currency_type = (int)info.CostCurrencyType,
                        s_soft = ((info.CostCurrencyType == CurrencyType.Hard) ? 0 : info.Cost),
                        s_crystals = (((int)info.CostCurrencyType == 0) ? 0 : info.Cost)
                    });
                    SendDevToDev();
                });
            };
            // The balance is checked locally, before any request is sent.
            if (data.SoftCurrency >= info.Cost)
            {
                buyAction();
                return;
            }

            Action openShopAction = null;
            // openShopAction is declared first so the delegate can call itself. Each time the shop
            // popup's callback runs with the balance still short, the tooltip and the shop come
            // back. Example: a cost of 300 with 120 on hand shows a shortfall of 180.
            openShopAction = delegate
            {
                TooltipManager.Instance.ShowFloatingTooltip(string.Format(Locale.Get("not_enough_cash_description"), info.Cost - data.SoftCurrency), 6f);
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Cash, 2, delegate (UIBasePopup confirmS)
                {
                    if (data.SoftCurrency >= info.Cost)
                    {
                        buyAction();
                    }
                    else
                    {
                        openShopAction();
                    }
                });
            };
            openShopAction();
        }

        /// <summary>
        /// Reports the purchase to DevToDev with localized item, zone and girl names and 1-based
        /// date and super-date levels. It needs a selected zone and girl.
        /// </summary>
        private void SendDevToDev()
        {
            DevToDev.CustomEventParams customEventParams = D2D.CreateCustom().Add("item", LocalizationManager.Instance.GetLocalizedTextByDefault(info.TitleKey));
            customEventParams.Add("from", "dateStart").Add("zone", LocalizationManager.Instance.GetLocalizedTextByDefault(MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.TitleKey)).Add("girl", LocalizationManager.Instance.GetLocalizedTextByDefault(MainInterface.Instance.PlayerData.MainData.SelectedGirl.Name)).Add("dateLevel", MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentDate + 1).Add("superDateLevel", MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentSuperDate + 1);

            customEventParams.Send("buyPowerUp");
        }

        /// <summary>
        /// Same flow as BuySoft, but with HardCurrency, the crystal icon and the Crystals shop tab.
        /// </summary>
        private void BuyHard()
        {
            Maindata data = MainInterface.Instance.PlayerData.MainData;
            Action buyAction = delegate
            {
                SoundManager.Instance.PlaySound("buy");
                TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, (-info.Cost).ToString(), (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("crystalls").GetResource());
                NewServerManager.Instance.PurchaseItem(info.Id, 1, delegate
                {
                    Refresh();
                    OnPowerUpActivateButtonClick();
                    NewServerManager.Instance.SendEvent(new AnalyticPurchaseItemData
                    {
                        item_id = info.Id,
                        item_count = 1,
                        currency_type = (int)info.CostCurrencyType,
                        s_soft = ((info.CostCurrencyType == CurrencyType.Hard) ? 0 : info.Cost),
                        s_crystals = (((int)info.CostCurrencyType == 0) ? 0 : info.Cost)
                    });
                    SendDevToDev();
                });
            };
            if (data.HardCurrency >= info.Cost)
            {
                buyAction();
                return;
            }

            Action openShopAction = null;
            openShopAction = delegate
            {
                TooltipManager.Instance.ShowFloatingTooltip(string.Format(Locale.Get("not_enough_crystalls_description"), info.Cost - data.HardCurrency), 6f);
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 2, delegate (UIBasePopup confirmS)
                {
                    if (data.HardCurrency >= info.Cost)
                    {
                        buyAction();
                    }
                    else
                    {
                        openShopAction();
                    }
                });
            };
            openShopAction();
        }

        /// <summary>
        /// No balance check here: the handler subscribes to the ad result, then a rewarded video is
        /// shown.
        /// </summary>
        private void BuyAds()
        {
            Action buyAction = delegate
            {
                SoundManager.Instance.PlaySound("buy");
                AdsManager.Instance.onAdsShowed += OnAdsShowen;
                AdsManager.Instance.ShowRewardedVideo(AdsManager.AdsRewardType.powerUp);
            };

            buyAction();
        }

        /// <summary>
        /// Results for other reward types are ignored, and the handler stays subscribed. A powerUp
        /// result unsubscribes it whether or not the ad succeeded.
        /// </summary>
        private void OnAdsShowen(bool success, AdsManager.AdsRewardType type)
        {
            if (type != AdsManager.AdsRewardType.powerUp)
                return;

            AdsManager.Instance.onAdsShowed -= OnAdsShowen;

            if (!success) return;

            // Unlike the currency paths, selection happens before the server purchase, and only
            // the analytics event waits for its callback.
            Refresh();
            OnPowerUpActivateButtonClick();
            NewServerManager.Instance.PurchaseItem(info.Id, 1, delegate
            {
                NewServerManager.Instance.SendEvent(new AnalyticPurchaseItemData
                {
                    item_id = info.Id,
                    item_count = 1,
                    currency_type = (int)info.CostCurrencyType,
                    s_soft = ((info.CostCurrencyType == CurrencyType.Hard) ? 0 : info.Cost),
                    s_crystals = (((int)info.CostCurrencyType == 0) ? 0 : info.Cost)
                });
            });
        }

        private void OnBuyItemButtonClick()
        {
            if (info.PowerUpUsage == PowerUpUsageType.All || (mode == MatchGameMode.SuperGame && info.PowerUpUsage == PowerUpUsageType.SuperDate) || (mode != MatchGameMode.SuperGame && info.PowerUpUsage != PowerUpUsageType.SuperDate))
            {
                // Owned items are only toggled. With none owned, the item's currency picks the
                // purchase path, and any other currency type does nothing.
                if (info.Count > 0)
                {
                    OnPowerUpActivateButtonClick();
                }
                else
                {
                    if (info.CostCurrencyType == CurrencyType.Soft)
                    {
                        BuySoft();
                        return;
                    }

                    if (info.CostCurrencyType == CurrencyType.Hard)
                    {
                        BuyHard();
                        return;
                    }

                    if (info.CostCurrencyType == CurrencyType.Ads)
                    {
                        BuyAds();
                        return;
                    }

                }
            }
            else
            {
                TooltipManager.Instance.ShowFloatingTooltip(Locale.Get("avaliable_not_in_super_date"));
            }
        }
    }
}
