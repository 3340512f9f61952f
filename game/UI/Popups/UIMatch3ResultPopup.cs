/*
 * Shows the end-of-match result popup from a Match3ResultPopupInfo: the girl model, the win or
 * lose panels, the heart or star progress and a list of reward views, with buttons to confirm or
 * watch a rewarded ad. Init stores the data, wires the buttons and calls Refresh. Refresh rebuilds
 * the whole view and runs again whenever main player data changes, and from the ad paths. The ad
 * button subscribes OnAdsShowen to AdsManager, and a successful result either doubles the gold
 * reward in place or asks the server for energy, then confirms. Confirming shows a gold income
 * tooltip through TooltipManager and passes control to the confirm callback.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Dialog;
using UI.Tooltip;
using Data;
using Game.Match3;
using Server;
using Sound;
using UnityEngine;
using UnityEngine.UI;
using Data.Localization;
using DG.Tweening;
using System;
using Ads;

namespace UI.Popups
{
    /// <summary>
    /// Passed to Init as the popup's object payload. Refresh reads every field on each rebuild, and
    /// the ad handler changes the gold entry of ZoneRewards in place.
    /// </summary>
    [System.Serializable]
    public class Match3ResultPopupInfo
    {
        /// <summary>
        /// SuperGame shows the star row; any other mode shows the hearts.
        /// </summary>
        public MatchGameMode Mode;
        /// <summary>
        /// Chooses between the win texts with the X2 gold ad and the loss texts with the energy ad.
        /// </summary>
        public bool IsWin;
        /// <summary>
        /// Supplies the model prefab id, the replicas and the heart and star counts. It may be null
        /// on a win but not on a loss.
        /// </summary>
        public GirlStaticData Girl;
        /// <summary>
        /// Resource key of a newly earned photo. When it is non-empty on a win, the win panel shows
        /// that photo; otherwise the lose panel is reused.
        /// </summary>
        public string newPhotoRes;
        /// <summary>
        /// One reward view is built per entry. The entry whose ItemId equals the soft currency id
        /// is the gold amount that the tooltip shows and the ad doubles.
        /// </summary>
        public List<ZoneReward> ZoneRewards;
    }

    public class UIMatch3ResultPopup : UIBasePopup
    {
        /// <summary>
        /// Resource keys for the heart sprites chosen by SetUpHeartsAndStars.
        /// </summary>
        private const string HEART_EMPTY = "empty_heart";
        private const string HEART_FULL = "full_heart";

        #region WINGIRL

        /// <summary>
        /// Localization keys that Refresh reads for the title and the ad button caption.
        /// </summary>
        private const string WIN_TITLE_KEY = "result_win";
        private const string LOST_TITLE_KEY = "result_lost";
        private const string GOLD_LOCAL_KEY = "gold";
        private const string BACK_LOCAL_KEY = "back";

        
        [SerializeField]
        private Button confirmButton;
        [SerializeField]
        private Button adsButton;
        [SerializeField]
        private Text adsButtonText;
        [SerializeField]
        private Image adsButtonImage;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button shadow;
        [SerializeField]
        private Text titleText;
        /// <summary>
        /// Shows the gold caption on a win and the back caption on a loss, next to adsButtonText.
        /// </summary>
        [SerializeField]
        private Text CurrencyForAdText;
        /// <summary>
        /// Visible only on a loss, where the ad grants energy.
        /// </summary>
        [SerializeField]
        private Image onAdButtonEnergyImage;
        

        [Header("Parts")]
        [SerializeField]
        private RectTransform winTransform;
        [SerializeField]
        private RectTransform loseTransform;
        [SerializeField]
        private Text loseGirlReplica;
        [SerializeField]
        private Text winGirlReplica;
        [SerializeField]
        private RectTransform girlTransform;
        [SerializeField]
        private Image photoIcon;

        [Space]
        [SerializeField]
        private List<Image> hearts;
        [SerializeField]
        private RectTransform heartsTransform;
        [SerializeField]
        private List<Image> stars;
        [SerializeField]
        private RectTransform starsTransform;

        [Header("Rewards")]
        [SerializeField]
        private RewardElement rewardPrefab;
        [SerializeField]
        private RectTransform rewardTransform;

        /// <summary>
        /// Set once in Init; Refresh and every handler read it.
        /// </summary>
        private Match3ResultPopupInfo info;
        private List<RewardElement> rewards;
        /// <summary>
        /// The current girl instance, replaced by each Refresh when Girl is set.
        /// </summary>
        private GameObject girl;
        public bool IsAdsConfirm { get; private set; }

        private LoseRefillTimeData loseRefillTimeData;
        #endregion

        public override void Init(int weight, object data, System.Action<UIBasePopup> confirmCallback, System.Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init(weight, data, confirmCallback, cancelCallback, order);
            // Data must be a Match3ResultPopupInfo; any other type throws here.
            info = (Match3ResultPopupInfo)data;

            // Confirm and close call the same handler, so closing also shows the gold tooltip and
            // runs the confirm callback.
            confirmButton.onClick.AddListener(OnConfirmButtonClick);
            closeButton.onClick.AddListener(OnConfirmButtonClick);

            // The list must exist before the first Refresh, because SetUpRewardsData adds to it.
            rewards = new List<RewardElement>();

            Refresh();

            // Subscribed after the first Refresh; every later data change rebuilds the view, so
            // OnDestroy, OnDisable and confirm all unsubscribe.
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged += Refresh;

            // The ad handler and refill data are set up after the first Refresh, which uses
            // neither of them.
            adsButton.onClick.AddListener(OnAdsButtonHandler);
            loseRefillTimeData = new LoseRefillTimeData();
        }

        /// <summary>
        /// Rebuilds every part of the view from info, so it can run any number of times. It handles
        /// the girl model first, then the panels and texts, then the rewards, then the hearts and
        /// stars.
        /// </summary>
        private void Refresh()
        {
            if (info.Girl != null)
            {
                // Example: a Girl with Id 3 loads the resource empty_girl_3_full_standart.
                var girlResPath = string.Format("empty_girl_{0}_full_standart", info.Girl.Id);
                var girlPrefab = ResourceManager.Instance.GetResource<BaseResourceData>(girlResPath).GetResource() as GameObject;
                // Every Refresh replaces the girl instance under girlTransform.
                if (girl != null)
                {
                    Destroy(girl);
                }
                girl = Instantiate(girlPrefab, girlTransform, false);
            }


            if (info.Mode == MatchGameMode.SuperGame)
            {
                heartsTransform.gameObject.SetActive(false);
                starsTransform.gameObject.SetActive(true);
            }
            else
            {
                heartsTransform.gameObject.SetActive(true);
                starsTransform.gameObject.SetActive(false);
            }

            if (info.IsWin)
            {
                // On a win the ad offers double gold, so the button reads X2 with the gold caption
                // and no energy icon.
                adsButtonText.text = "X2";
                CurrencyForAdText.text = LocalizationManager.Instance.GetLocalizedText(GOLD_LOCAL_KEY);
                onAdButtonEnergyImage.gameObject.SetActive(false);
                titleText.text = LocalizationManager.Instance.GetLocalizedText(WIN_TITLE_KEY);

                if (!string.IsNullOrEmpty(info.newPhotoRes))
                {
                    photoIcon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(info.newPhotoRes).GetResource() as Sprite;
                    winTransform.gameObject.SetActive(true);
                    loseTransform.gameObject.SetActive(false);
                    rewardTransform.gameObject.SetActive(true);
                    // On a win, Girl may be null, which leaves the replica text unchanged.
                    var replic = info.Girl == null ? null : info.Girl.Replics.FirstOrDefault(x => x.Type == ReplicType.WinMatch);
                    if (replic != null)
                    {
                        winGirlReplica.text = LocalizationManager.Instance.GetLocalizedText(replic.LocalizationKey);
                    }
                }
                else
                {
                    // With no new photo, the lose panel is reused to show the win replica, and the
                    // reward area keeps whatever visibility it had before.
                    var replic = info.Girl == null ? null : info.Girl.Replics.FirstOrDefault(x => x.Type == ReplicType.WinMatch);
                    winTransform.gameObject.SetActive(false);
                    loseTransform.gameObject.SetActive(true);
                    if (replic != null)
                    {
                        loseGirlReplica.text = LocalizationManager.Instance.GetLocalizedText(replic.LocalizationKey);
                    }
                }
            }
            else
            {
                // On a loss the button offers energy, with the back caption and the energy icon.
                adsButtonText.text = "4";
                CurrencyForAdText.text = LocalizationManager.Instance.GetLocalizedText(BACK_LOCAL_KEY);
                onAdButtonEnergyImage.gameObject.SetActive(true);
                titleText.text = LocalizationManager.Instance.GetLocalizedText(LOST_TITLE_KEY);
                winTransform.gameObject.SetActive(false);
                loseTransform.gameObject.SetActive(true);
                rewardTransform.gameObject.SetActive(true);

                // On a loss Girl is dereferenced without a check, so it must be set.
                var replic = info.Girl.Replics.FirstOrDefault(x => x.Type == ReplicType.LostMatch);
                if (replic != null)
                {
                    loseGirlReplica.text = LocalizationManager.Instance.GetLocalizedText(replic.LocalizationKey);
                }
            }

            // Rewards and progress icons are rebuilt last, after the panels have been switched on
            // or off.
            SetUpRewardsData();
            SetUpHeartsAndStars();
        }

        /// <summary>
        /// Old reward views are destroyed but stay in the list; destroyed Unity objects compare
        /// equal to null, which the check skips.
        /// </summary>
        private void SetUpRewardsData()
        {
            if (rewards != null)
            {
                foreach (var reward in rewards)
                {
                    if (reward != null)
                    {
                        Destroy(reward.gameObject);
                    }
                }
            }

            // With no rewards, the reward area is left empty once the old views are destroyed.
            if (info.ZoneRewards != null && info.ZoneRewards.Count > 0)
            {
                foreach (var zoneReward in info.ZoneRewards)
                {
                    // Passing false keeps the prefab's local layout under rewardTransform instead
                    // of its world position.
                    var reward = Instantiate(rewardPrefab, rewardTransform, false);
                    reward.Init(zoneReward);
                    rewards.Add(reward);
                }
            }
        }

        private void SetUpHeartsAndStars()
        {
            for (int i = 0; i < hearts.Count; i++)
            {
                // CurrentDate counts filled hearts, e.g. 2 with five hearts gives two full and
                // three empty.
                if (info.Girl != null && i < info.Girl.CurrentDate)
                {
                    hearts[i].sprite = ResourceManager.Instance.GetResource<BaseResourceData>(HEART_FULL).GetResource() as Sprite;
                }
                else
                {
                    hearts[i].sprite = ResourceManager.Instance.GetResource<BaseResourceData>(HEART_EMPTY).GetResource() as Sprite;
                }
            }

            // Stars follow the same rule using CurrentSuperDate and the full_star and empty_star
            // sprites. A null Girl leaves every heart and star empty.
            for (int i = 0; i < stars.Count; i++)
            {
                if (info.Girl != null && i < info.Girl.CurrentSuperDate)
                {
                    stars[i].sprite = ResourceManager.Instance.GetResource<BaseResourceData>("full_star").GetResource() as Sprite;
                }
                else
                {
                    stars[i].sprite = ResourceManager.Instance.GetResource<BaseResourceData>("empty_star").GetResource() as Sprite;
                }
            }
        }

        /// <summary>
        /// Removes both subscriptions so that neither event calls back into a destroyed popup.
        /// </summary>
        private void OnDestroy()
        {
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged -= Refresh;
            AdsManager.Instance.onAdsShowed -= OnAdsShowen;
        }

        /// <summary>
        /// Only the data subscription is dropped here. The ad subscription is removed in OnDestroy
        /// or when the ad result arrives.
        /// </summary>
        private void OnDisable()
        {
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged -= Refresh;
        }

        /// <summary>
        /// Can run more than once, from the buttons and from OnAdsShowen. Each run shows the
        /// tooltip and calls the callback.
        /// </summary>
        private void OnConfirmButtonClick()
        {
            MainInterface.Instance.PlayerData.MainData.OnMainDataChanged -= Refresh;

            // ItemId 0 marks the gold reward; its count is shown as an income tooltip.
            var money = info.ZoneRewards == null ? null : info.ZoneRewards.FirstOrDefault(x => x.ItemId == StaticConsts.SOFT_CURRENCY_ITEM_ID);
            if (money != null)
            {
                TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, money.Count.ToString(),
                                ResourceManager.Instance.GetResource<BaseResourceData>("money").GetResource() as Sprite);
            }

            if (confirmCallback != null)
            {
                confirmCallback(this);
            }
        }

        /// <summary>
        /// On a win the ad is shown with no limit or readiness check. On a loss, both checks run
        /// first, and a failed check shows a floating tooltip and returns.
        /// </summary>
        private void OnAdsButtonHandler()
        {
            // The refill count is read from AdsManager, not from the popup's own
            // loseRefillTimeData.
            var loseTimeData = AdsManager.Instance.GetLoseRefillTimeData();
            // Removing before adding keeps one subscription when the button is pressed repeatedly.
            AdsManager.Instance.onAdsShowed -= OnAdsShowen;
            AdsManager.Instance.onAdsShowed += OnAdsShowen;
            if (info.IsWin) {
                Refresh();
                AdsManager.Instance.ShowRewardedVideo(AdsManager.AdsRewardType.additionalCurrency);
                return;
            }

            // After three lose refills the ad is refused.
            if (loseTimeData.refillCount >= LoseRefillTimeData.LIMIT) {
                TooltipManager.Instance.ShowFloatingTooltip(Locale.Get("ads_lose_refill_extra_limit"), 5f);
                return;
            }

            if (!AdsManager.Instance.IsReady()) {
                TooltipManager.Instance.ShowFloatingTooltip(Locale.Get("ads_is_not_ready"), 5f);
                return;
            }

            AdsManager.Instance.ShowRewardedVideo(AdsManager.AdsRewardType.loseRefillEnergy);
            Refresh();
        }

        /// <summary>
        /// Unsubscribes on every result so one ad triggers the handler once.
        /// </summary>
        private void OnAdsShowen(bool success, AdsManager.AdsRewardType type) {
            AdsManager.Instance.onAdsShowed -= OnAdsShowen;

            // A failed ad leaves the button interactable, so it can be pressed again.
            if (!success) {
                return;
            }

            this.adsButton.interactable = false;

            if (type == AdsManager.AdsRewardType.loseRefillEnergy)
            {
                // Lose refill grants 4 energy, matching the "4" on the ad button; the refill
                // counter increases only after the server call succeeds.
                NewServerManager.Instance.AddEnergy(4, () =>
                {
                    if (ResourceManager.Instance.GetResource<BaseResourceData>("energy_icon").GetResource() as Sprite == null) return;

                    MainInterface.Instance.PlayerData.MainData.InvokeDataChanged();
                    loseRefillTimeData.increase();
                });
                // Confirm runs right after the energy request, without waiting for the server
                // callback.
                OnConfirmButtonClick();

            }
            else if (type == AdsManager.AdsRewardType.additionalCurrency)
            {
                // Example: a gold entry with Count 50 sends 50 to the server, then becomes 100 for
                // the rebuilt view and the confirm tooltip.
                var money = info.ZoneRewards == null ? null : info.ZoneRewards.FirstOrDefault(x => x.ItemId == StaticConsts.SOFT_CURRENCY_ITEM_ID);
                if (money != null) {
                    NewServerManager.Instance.AddAdditionalCurrencyForWinAndAds(
                        softWalue: money.Count, 
                        callback: () => {
                        }
                    );
                    // Count is doubled only after the server call is sent with the original count,
                    // so the confirm tooltip shows the doubled amount.
                    money.Count *= 2;
                    Refresh();
                }

                // Confirming closes the popup through the callback.
                OnConfirmButtonClick();
            } else {
                // Any other reward type still disables the button below, without confirming.
                Debug.Log("Not correct AdsManager.AdsRewardType");
            }

            adsButton.interactable = false;
        }
    }
}
