/*
 * Shows one zone reward: an icon and count looked up from the static item data, plus a tap that
 * opens a tooltip with the item title. A popup calls Init once per instance, then Show and Hide
 * fade all its graphics together with DOTween.
 */
using System.Linq;
using Data;
using Data.Localization;
using DG.Tweening;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Описывает работу элемента, который показывает награду
/// </summary>
public class RewardElement : MonoBehaviour
{

    [SerializeField]
    Image icon;

    [SerializeField]
    Text count;

    [SerializeField]
    Button button;

    [SerializeField]
    Image background;

    [SerializeField]
    Image frame;

    ZoneReward reward;

    /// <summary>
    /// Static item matching reward.ItemId, or null when no item has that id; OnButtonClick relies
    /// on this null.
    /// </summary>
    ItemStaticData item;

    /// <summary>
    /// Проинициализиорвать элемент
    /// </summary>
    /// <param name="reward">награда</param>
    public void Init(ZoneReward reward) {
        this.reward = reward;

        this.item = StaticData.Data.Items.FirstOrDefault(x => x.Id == reward.ItemId);
        // When no item matches, the icon and count keep their prefab look, but the button is still
        // wired below.
        if (item!=null)
        {
            if (this.icon!=null) {
                this.icon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(item.IconResourceId).GetResource() as Sprite;
            }
            if (this.count!=null)
            {
                // A count of 0 or below hides the label, though its text is still set.
                if (reward.Count <= 0)
                {
                    this.count.gameObject.SetActive(false);
                }
                else {
                    this.count.gameObject.SetActive(true);
                }
                this.count.text = reward.Count.ToString();
            }
        }

        if (this.button!=null) {
            // Each Init call adds another listener, so calling Init twice on one element opens the
            // tooltip twice.
            this.button.onClick.AddListener(OnButtonClick);
        }
    }

    /// <summary>
    /// Скрыть элемент
    /// </summary>
    /// <param name="timeToHide">время затухания</param>
    public void Hide(float timeToHide) {
        if (this.frame!=null) {
            // DOFade tweens only alpha over timeToHide seconds. Missing graphics are skipped, so
            // partly wired prefabs still work.
            this.frame.DOFade(0f, timeToHide);
        }

        if (this.background!=null)
        {
            this.background.DOFade(0f, timeToHide);
        }

        if (this.icon != null)
        {
            this.icon.DOFade(0f, timeToHide);
        }

        if (this.count != null)
        {
            this.count.DOFade(0f, timeToHide);
        }
    }

    /// <summary>
    /// Показать элемент
    /// </summary>
    /// <param name="timeToShow">время появления</param>
    public void Show(float timeToShow) {
        if (this.frame != null)
        {
            // Mirror of Hide: each graphic fades back to full alpha over timeToShow seconds.
            this.frame.DOFade(1f, timeToShow);
        }

        if (this.background != null)
        {
            this.background.DOFade(1f, timeToShow);
        }

        if (this.icon != null)
        {
            this.icon.DOFade(1f, timeToShow);
        }

        if (this.count != null)
        {
            this.count.DOFade(1f, timeToShow);
        }
    }

    /// <summary>
    /// Показать всплывающую подсказку с описанием
    /// </summary>
    void OnButtonClick() {
        if (this.item == null) {
            return;
        }
        // The tooltip is anchored to this element's own RectTransform.
        TooltipManager.Instance.ShowTooltip(LocalizationManager.Instance.GetLocalizedText(this.item.TitleKey), this.GetComponent<RectTransform>());
    }
}
