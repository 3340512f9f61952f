/*
 * A popup that offers energy either for a price or for watching a rewarded video. Init casts the
 * data argument to BuyPopupInfo, fills the three texts and wires the buttons. The buy button and a
 * successful ad both end in the confirm callback, and IsAdsConfirm tells the caller which of the
 * two paths was taken. Init subscribes to two AdsManager events and OnDestroy removes the same two
 * handlers, so the two methods must stay paired.
 */
using System;
using Ads;
using Core;
using Data.Localization;
using UI;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class BuyPopupInfo
{
    public string TitleKey;
    public string DescriptionKey;
    public int Cost;
    public int Count;
}

public class UIBuyEnergyPopup : UIBasePopup
{
    #region Inspector
    
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button shadowButton;

    [SerializeField]
    private Button buyButton;
    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private Text energyRefillCostText;

    [SerializeField]
    private Text title;
    [SerializeField]
    private Button adsButton;

    #endregion

    private BuyPopupInfo info;

    /// <summary>
    /// Set to false just before a buy confirmation and to true just before an ad confirmation, so a
    /// confirm callback that reads it sees the path that fired.
    /// </summary>
    public bool IsAdsConfirm { get; private set; }

    public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null)
    {
        base.Init(weight, data, confirmCallback, cancelCallback, order);

        // The cast throws InvalidCastException when data is any other type. Null data leaves info
        // null, and the next line then throws NullReferenceException.
        info = (BuyPopupInfo)data;

        descriptionText.text = Locale.Get(info.DescriptionKey);
        title.text = LocalizationManager.Instance.GetLocalizedText(info.TitleKey);
        energyRefillCostText.text = info.Cost.ToString();

        closeButton.onClick.AddListener(OnCancel);
        // The flag is reset before OnConfirm, so a buy that follows an earlier ad reward is not
        // reported as an ad confirmation.
        buyButton.onClick.AddListener(() => { IsAdsConfirm = false; OnConfirm(); });
        adsButton.onClick.AddListener(OnAdsButtonHandler);

        // The singleton keeps references to this popup's handlers until OnDestroy removes them.
        AdsManager.Instance.onAdsReady += OnAdsReady;
        AdsManager.Instance.onAdsShowed += OnAdsShowed;
    }

    private void OnAdsButtonHandler()
    {
        // The limit is checked first. Once the ad energy count reaches LIMIT, only a 5 second
        // tooltip is shown and the readiness check is never reached.
        if (AdsManager.Instance.GetEnergyTimeData().energyCount >= EnergyTimeData.LIMIT)
        {
            TooltipManager.Instance.ShowFloatingTooltip(Locale.Get("ads_energy_extra_limit"), 5f);
        }
        else if (AdsManager.Instance.IsReady())
        {
            AdsManager.Instance.ShowRewardedVideo(AdsManager.AdsRewardType.energy);
        }
        else
        {
            TooltipManager.Instance.ShowFloatingTooltip(Locale.Get("ads_is_not_ready"), 5f);
        }
    }

    private void OnAdsReady(bool isReady)
    {
    }

    /// <summary>
    /// The reward type is not checked. Any successful video reported while the popup is subscribed
    /// confirms it.
    /// </summary>
    private void OnAdsShowed(bool result, AdsManager.AdsRewardType type)
    {
        if (result)
        {
            IsAdsConfirm = true;
            OnConfirm();
        }
    }

    private void OnConfirm()
    {
        if (confirmCallback != null)
        {
            confirmCallback(this);
        }
    }

    private void OnCancel()
    {
        if (cancelCallback != null)
        {
            cancelCallback(this);
        }
    }

    private void OnDestroy()
    {
        // The same two handlers are removed here that Init added.
        AdsManager.Instance.onAdsReady -= OnAdsReady;
        AdsManager.Instance.onAdsShowed -= OnAdsShowed;
    }
}
