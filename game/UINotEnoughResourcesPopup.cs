/*
 * Popup for any missing resource. The text is built from an optional
 * UINotEnoughResourcesPopup.Data holding localization keys and a count. Buy and close forward to
 * the confirm and cancel callbacks, so one prefab can stand for different resources.
 */
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Data.Localization;
using System;

/// <summary>
/// Попап информирующий о недостаточности какого-либо ресурса
/// </summary>
public class UINotEnoughResourcesPopup : UIBasePopup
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
    Text titleText;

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

        // Data is optional: with any other object or null, the title and description keep their
        // prefab text.
        if (data is UINotEnoughResourcesPopup.Data) {
            var innner_data = (UINotEnoughResourcesPopup.Data)data;
            // innner_data.count fills the {0} of the localized description, so count 3 puts 3 in
            // its place.
            this.descriptionText.text = string.Format(LocalizationManager.Instance.GetLocalizedText(innner_data.description_key), innner_data.count);
            this.titleText.text = titleText.text = Core.Singleton<LocalizationManager>.Instance.GetLocalizedText(innner_data.title_key);
        }
    }

    /// <summary>
    /// Вызов колбека на подтверждение
    /// </summary>
    void OnConfirm()
    {
        if (this.confirmCallback != null)
        {
            // The popup passes itself, so the caller can tell which popup was confirmed.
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

    /// <summary>
    /// Информация для показа попапа
    /// </summary>
    public class Data {
        /// <summary>
        /// Текуще количество
        /// </summary>
        public int count;
        /// <summary>
        /// Ключ заголовка локализации
        /// </summary>
        public string title_key;
        /// <summary>
        /// Ключ описания локализации
        /// </summary>
        public string description_key;
    }

}
