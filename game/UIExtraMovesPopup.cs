/*
 * Popup offered when the player runs out of moves. It lists the zone rewards at stake and gives
 * two ways to confirm: pay the cost, or watch a rewarded video. Both end in the confirm callback,
 * and IsAdsConfirm tells the caller which one was used. It subscribes to AdsManager events in Init
 * and must unsubscribe in OnDestroy, so the manager does not call into a destroyed popup.
 */
using UI;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Data;
using Data.Localization;
using Ads;
using Server;

/// <summary>
/// Попап покупки дополнительных ходов
/// </summary>
public class UIExtraMovesPopup : UIBasePopup
{

    [SerializeField]
    Button closeButton;

    [SerializeField]
    Button shadowButton;

    [SerializeField]
    Button buyButton;

    [SerializeField]
    Text descriptionText;

    [SerializeField]
    RewardElement zoneRewardprefab;

    [SerializeField]
    RectTransform rewardsTransform;

    [SerializeField]
    Text buyButtonText;

    [SerializeField]
    Button adsButton;

    /// <summary>
    /// Read by the confirm callback: false after the buy button, true after a fully watched video.
    /// </summary>
    public bool IsAdsConfirm { get; private set; }

    ExtraMovesInfo info;

    /// <summary>
    /// Обрабатывает данные
    /// </summary>
    /// <param name="weight">вес</param>
    /// <param name="data">данные</param>
    /// <param name="confirmCallback">колбек на нажатие подтвердить</param>
    /// <param name="cancelCallback">колбек на нажатие отменить</param>
    /// <param name="order">порядок</param>
    public override void Init(int weight, object data, System.Action<UIBasePopup> confirmCallback, System.Action<UIBasePopup> cancelCallback, int? order = null)
    {
        base.Init(weight, data, confirmCallback, cancelCallback, order);
        // data must be an ExtraMovesInfo; any other type throws InvalidCastException here.
        this.info = (ExtraMovesInfo)data;

        this.buyButtonText.text = this.info.cost.ToString();

        this.closeButton.onClick.AddListener(OnCancel);

        this.buyButton.onClick.AddListener(() =>
        {
            this.IsAdsConfirm = false;
            OnConfirm();
        });

        this.adsButton.onClick.AddListener(OnAdsButtonHandler);

        // scoreLeft fills the {0} placeholder of the localized description.
        this.descriptionText.text = string.Format(Core.Singleton<LocalizationManager>.Instance.GetLocalizedText("buy_extra_moves_description"),this.info.scoreLeft);

        SetUpRewardsData();

        // Pairs with the removals in OnDestroy; without them the handlers stay on the manager
        // after the popup is gone.
        AdsManager.Instance.onAdsReady += OnAdsReady;
        AdsManager.Instance.onAdsShowed += OnAdsShowed;
    }

    /// <summary>
    /// Установить данные для показа награды за прохождение зона
    /// </summary>
    void SetUpRewardsData() {

        var prefabRect = this.zoneRewardprefab.GetComponent<RectTransform>();
        // The container is made exactly wide enough for one prefab width per reward. For example,
        // 3 rewards and a 120-unit prefab give a width of 360.
        this.rewardsTransform.sizeDelta = new Vector2(prefabRect.sizeDelta.x * info.ZoneData.ZoneInfo.ZoneRewards.Count, prefabRect.sizeDelta.y);
        foreach (var item in info.ZoneData.ZoneInfo.ZoneRewards)
        {
            var instance = Instantiate(this.zoneRewardprefab, this.rewardsTransform, false);
            instance.Init(item);
        }

    }

    /// <summary>
    /// Обработчик нажатия на кнопку просмотра рекламы
    /// </summary>
    void OnAdsButtonHandler() {
        // Once the watched-video count reaches TurnsTimeData.LIMIT, only a tooltip is shown, for 5
        // seconds.
        if (AdsManager.Instance.GetTurnsTimeData().turnsCount >= TurnsTimeData.LIMIT) {
            TooltipManager.Instance.ShowFloatingTooltip(Locale.Get("ads_move_extra_limit"), 5f);
            return;
        }
        if (!AdsManager.Instance.IsReady())
        {
            TooltipManager.Instance.ShowFloatingTooltip(Locale.Get("ads_is_not_ready"), 5f);
            return;
        }
        // The outcome comes back later through the onAdsShowed event, handled by OnAdsShowed.
        AdsManager.Instance.ShowRewardedVideo(AdsManager.AdsRewardType.turns);
    }

    /// <summary>
    /// Обработчик готовности реклямы
    /// </summary>
    /// <param name="isReady">готова ли реклама</param>
    void OnAdsReady(bool isReady)
    {
    }

    /// <summary>
    /// Оббработчик просмотра рекламного ролика
    /// </summary>
    /// <param name="result">просмотрен ли ролик полностью</param>
    void OnAdsShowed(bool result, AdsManager.AdsRewardType type)
    {
        // A video closed early gives false and leaves the popup open. The reward type is not
        // checked here.
        if (result)
        {
            this.IsAdsConfirm = true;
            OnConfirm();
        }
    }


    /// <summary>
    /// Вызов колбека на подтверждение
    /// </summary>
    void OnConfirm() {
        if (this.confirmCallback != null)
        {
            this.confirmCallback.Invoke(this);
        }
    }

    /// <summary>
    /// Вызов колбека на отмену
    /// </summary>
    void OnCancel()
    {
        if (this.cancelCallback != null)
        {
            this.cancelCallback.Invoke(this);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing here keeps the AdsManager events from holding this popup after it is
        // destroyed.
        AdsManager.Instance.onAdsReady -= OnAdsReady;
        AdsManager.Instance.onAdsShowed -= OnAdsShowed;
    }

}
