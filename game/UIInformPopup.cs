/*
 * Generic information popup. Its title and description come from localization keys passed in as
 * InformPopupInfo. Close and confirm forward to the cancel and confirm callbacks set by the base
 * popup's Init, so the caller decides what each button does.
 */
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Data.Localization;
using System;

/// <summary>
/// Данные для попапа информирующего
/// </summary>
public class InformPopupInfo {
    /// <summary>
    /// Both fields are localization keys, not display text; Init resolves them through
    /// LocalizationManager.
    /// </summary>
    public string TitleKey;
    public string DescriptionKey;
}

/// <summary>
/// Попап информирующий
/// </summary>
public class UIInformPopup : UIBasePopup
{

    [SerializeField]
    Button closeButton;

    [SerializeField]
    Button shadowButton;

    [SerializeField]
    Button confirmButton;

    [SerializeField]
    Text descriptionText;

    [SerializeField]
    Text title;
 
    InformPopupInfo info;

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
        // data must be an InformPopupInfo; any other type throws InvalidCastException here.
        this.info = (InformPopupInfo)data;

        this.closeButton.onClick.AddListener(OnCancel);
        this.confirmButton.onClick.AddListener(OnConfirm);

        // The title and description are resolved once, so a language change does not update an
        // open popup.
        this.title.text = Core.Singleton<LocalizationManager>.Instance.GetLocalizedText(this.info.TitleKey);
        this.descriptionText.text = LocalizationManager.Instance.GetLocalizedText(this.info.DescriptionKey);
    }

    /// <summary>
    /// Вызов колбека на подтверждение
    /// </summary>
    void OnConfirm()
    {
        if (this.confirmCallback != null)
        {
            // The popup passes itself, so the caller can close or read this instance.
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
            // Reached only from the close button, which Init wires to it.
            this.cancelCallback.Invoke(this);
        }
    }

}
