/*
 * Tells the player they lack crystals and offers to buy more. The missing amount comes as a boxed
 * int in data. The buy and close buttons forward to the confirm and cancel callbacks.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using Data.Localization;

/// <summary>
/// Попап информирующий о недостаточности кристаллов
/// </summary>
public class UINotEnoughCrystallsPopup : UIBasePopup
{

    [SerializeField]
    Button closeButton;

    [SerializeField]
    Button shadowButton;

    [SerializeField]
    Button buyButton;

    [SerializeField]
    Text descriptionText;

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
        this.closeButton.onClick.AddListener(OnCancel);
        this.buyButton.onClick.AddListener(OnConfirm);

        // data must be a boxed int; anything else, including null, throws when unboxed. The number
        // fills the {0} of the localized text, so 25 gives that text with 25 in place.
        this.descriptionText.text = string.Format(Core.Singleton<LocalizationManager>.Instance.GetLocalizedText("not_enough_crystalls_description"), (int)data);
    }

    /// <summary>
    /// Вызов колбека на подтверждение
    /// </summary>
    void OnConfirm()
    {
        if (this.confirmCallback != null)
        {
            // The caller decides what buying means; the popup passes only itself.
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
