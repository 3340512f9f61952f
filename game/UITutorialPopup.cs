/*
 * Tutorial popup made of pages, shown one at a time. Each UITutorialStep reports a click on its
 * indicator back to OnPageClick, which makes that page the only visible one. Closing counts as
 * confirming.
 */
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Попап с пошаговым описанием механик
/// </summary>
public class UITutorialPopup : UIBasePopup
{

    /// <summary>
    /// Order matters: the first entry is the page shown on open.
    /// </summary>
    [SerializeField]
    List<UITutorialStep> tutorialSteps;

    [SerializeField]
    Button closeButton;

    [SerializeField]
    Button shadowButton;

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
        this.closeButton.onClick.AddListener(OnClosePopup);

        foreach (var item in this.tutorialSteps)
        {
            item.Init(OnPageClick);
            // Every step is reset to inactive, so only the page chosen next stays visible.
            item.SetActive(false);
        }

        // First() throws when the list is empty, so the prefab needs at least one step.
        this.tutorialSteps.First().SetActive(true);
    }

    /// <summary>
    /// Обработчик нажатия на какой-либо слайдер
    /// </summary>
    /// <param name="step">слайдер</param>
    void OnPageClick(UITutorialStep step) {

        // All pages are switched off before the clicked one comes on, so exactly one stays active.
        foreach (var item in this.tutorialSteps)
        {
            item.SetActive(false);
        }
        step.SetActive(true);
    }

    /// <summary>
    /// Вызов колбека на нажатие кнопки закрыть
    /// </summary>
    void OnClosePopup() {
        // The close button calls the confirm callback, not the cancel one.
        if (this.confirmCallback!=null) {
            this.confirmCallback.Invoke(this);
        }
    }

}
