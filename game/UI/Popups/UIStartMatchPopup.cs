/*
 * Popup shown before a match, where the player picks power-ups, sees the zone rewards and tops up
 * currency. Init expects a StartMatchPopupData. It rebuilds the title, power-up slots and reward
 * list, rewires the buttons, and subscribes Refresh to player data so the currency totals stay
 * current. Start keeps the chosen power-ups and passes the popup to the confirm callback. Close
 * resets the selection to None before the cancel callback. Both unsubscribe Refresh first.
 */
using Core;
using Data;
using Data.Localization;
using DG.Tweening;
using Game.Match3;
using Server;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Popups
{
    public class UIStartMatchPopup : UIBasePopup
    {
        [SerializeField]
        private Button startButton;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button shadow;

        [Header("Top")]
        [SerializeField]
        private Text title;

        [SerializeField]
        private Text hardCurrencyValue;

        [SerializeField]
        private Text softCurrencyValue;

        [SerializeField]
        private Button addDollarsButton;

        [SerializeField]
        private Button addCrystalsButton;

        [Header("Power Ups")]
        [SerializeField]
        private List<UIPowerUpElement> powerUps;

        [Header("Rewards")]
        [SerializeField]
        private RewardElement rewardPrefab;

        [SerializeField]
        private RectTransform rewardsTransform;

        private MatchGameMode mode;

        private StartMatchPopupData data;

        public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init(weight, data, confirmCallback, cancelCallback, order);
            // A direct cast, so data of any other type throws InvalidCastException here.
            this.data = (StartMatchPopupData)data;
            mode = this.data.mode;
            // isClosable shows or hides the close button and the shadow button together.
            closeButton.gameObject.SetActive(this.data.isClosable);
            shadow.gameObject.SetActive(this.data.isClosable);
            GirlStaticData selectedGirl = MainInterface.Instance.PlayerData.MainData.SelectedGirl;
            // Game and FirstGame use the ordinary date title; every other mode counts as a
            // super date.
            title.text = string.Format(LocalizationManager.Instance.GetLocalizedText((mode == MatchGameMode.Game || mode == MatchGameMode.FirstGame) ? "date_with" : "super_date_with"), LocalizationManager.Instance.GetLocalizedText(selectedGirl.Name));
            // Slots are built, if needed, before this loop, so each one is initialised with the
            // current mode.
            DrawPowerUps();
            if (powerUps != null)
            {
                foreach (UIPowerUpElement powerUp in powerUps)
                {
                    powerUp.Init(mode);
                }
            }

            // The elements of an earlier Init are removed first, so each zone reward shows once.
            foreach (Transform reward in rewardsTransform)
            {
                // Destroy is deferred to the end of the frame, so removing children does not
                // disturb this enumeration of the transform.
                Destroy(reward.gameObject);
            }

            foreach (ZoneReward zoneReward in MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.ZoneRewards)
            {
                UnityEngine.Object.Instantiate(rewardPrefab, rewardsTransform, worldPositionStays: false).Init(zoneReward);
            }

            // Listeners are cleared first so repeated Init calls do not stack callbacks or shop
            // openings.
            startButton.onClick.RemoveAllListeners();
            startButton.onClick.AddListener(OnStartButtonClick);
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(OnCloseButtonClick);
            addDollarsButton.onClick.RemoveAllListeners();
            addDollarsButton.onClick.AddListener(BuySoft);
            addCrystalsButton.onClick.RemoveAllListeners();
            addCrystalsButton.onClick.AddListener(BuyHard);
            // Removing before adding keeps exactly one Refresh subscription, however often Init
            // runs.
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged -= Refresh;
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged += Refresh;
            Refresh();
        }

        /// <summary>
        /// No prefab is drawn here: a popup without power-up slots gets one slot per power-up item.
        /// </summary>
        private void DrawPowerUps()
        {
            // Slots assigned in the inspector take precedence. Built slots are kept in the list,
            // so later Inits reuse them.
            if (powerUps.Count > 0)
            {
                return;
            }
            foreach (ItemStaticData item in StaticData.Data.Items.Where(x => x.Type == ItemType.PowerUp))
            {
                UIPowerUpElement slot = new GameObject("powerUp_" + item.TitleKey).AddComponent<UIPowerUpElement>();
                slot.transform.SetParent(transform, false);
                slot.SetPowerUpType(item.PowerUpType);
                powerUps.Add(slot);
            }
        }

        private void Refresh()
        {
            Maindata mainData = MainInterface.Instance.PlayerData.MainData;
            hardCurrencyValue.text = mainData.HardCurrency.ToString();
            softCurrencyValue.text = mainData.SoftCurrency.ToString();
        }

        private void OnStartButtonClick()
        {
            // Unsubscribes before confirming so the totals stop updating once the popup is left;
            // SelectedPowerUp is kept.
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged -= Refresh;
            if (confirmCallback != null)
            {
                confirmCallback(this);
            }
        }

        private void OnCloseButtonClick()
        {
            // Resetting to None on close means power-ups picked here do not stay selected.
            MainInterface.Instance.PlayerData.MainData.SelectedPowerUp = PowerUpType.None;
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged -= Refresh;
            if (cancelCallback != null)
            {
                cancelCallback(this);
            }
        }

        /// <summary>
        /// The top-up buttons only open the shop on the matching tab. The totals change through the
        /// Refresh subscription when player data changes.
        /// </summary>
        private void BuySoft()
        {
            Action action = delegate
            {
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Cash, 2);
            };
            action();
        }

        private void BuyHard()
        {
            Action action = delegate
            {
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 2);
            };
            action();
        }
    }
}
