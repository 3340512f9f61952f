/*
 * Popup that lets the player skip a quest by paying crystals. Its text and cost come from a
 * BuyPopupInfo. Buy and close forward to the confirm and cancel callbacks, which carry out or drop
 * the skip.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UI;
using Data.Localization;

/// <summary>
/// Попап покупки пропуска квеста за кристаллы
/// </summary>
public class UISkipQuestPopup : UIBasePopup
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
    Text skipCostText;

    [SerializeField]
    Text title;

    BuyPopupInfo info;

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
        // data must be a BuyPopupInfo; any other type throws InvalidCastException here.
        this.info = (BuyPopupInfo)data;

        // The description goes through Locale.Get and the title through LocalizationManager, but
        // both are localization keys.
        this.descriptionText.text = Locale.Get(this.info.DescriptionKey);
        this.title.text = Core.Singleton<LocalizationManager>.Instance.GetLocalizedText(this.info.TitleKey);
        // Cost is only displayed; nothing is charged in this popup.
        this.skipCostText.text = this.info.Cost.ToString();
        
        this.closeButton.onClick.AddListener(OnCancel);
        this.buyButton.onClick.AddListener(OnConfirm);
    }

    /// <summary>
    /// Вызов колбека на подтверждение
    /// </summary>
    void OnConfirm()
    {
        if (this.confirmCallback != null)
        {
            // The caller decides what confirming does; the popup passes itself.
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
            // Reached only from the close button.
            this.cancelCallback.Invoke(this);
        }
    }

}
