/*
 * Shows one zone-opening condition inside the unlock popup. Init picks the layout by condition
 * type. Girl dates and reached days appear as localized text, while items appear as icon, count
 * and frame. The frame sprite marks whether the condition is met.
 */
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.UI;
using Data.Localization;

/// <summary>
/// Описывает работу элемента для отобажения условия открытия уровня
/// </summary>
public class UIZoneOpenCoditionElement : MonoBehaviour
{

    [SerializeField]
    Image itemIcon;

    [SerializeField]
    Text itemCount;

    [SerializeField]
    Text additionalConditionText;

    [SerializeField]
    Image frame;

    [SerializeField]
    Image backgroud;

    /// <summary>
    /// Frame sprites for a met and an unmet condition; Init starts from the unmet one.
    /// </summary>
    [SerializeField]
    Sprite completeConditionSprite;

    [SerializeField]
    Sprite notCompleteConditionSprite;

    ZoneOpenCondition data;

    /// <summary>
    /// Обаработка данных
    /// </summary>
    /// <param name="data">данные</param>
    public void Init(ZoneOpenCondition data) {
        this.data = data;
        this.frame.sprite = notCompleteConditionSprite;
        switch (data.Type)
        {
            case ZoneOpenConditionType.DateGirl:
                // Text-only layout: the icon, count, background and frame are hidden, but the
                // frame sprite is still set below.
                this.itemIcon.gameObject.SetActive(false);
                this.itemCount.gameObject.SetActive(false);
                this.backgroud.gameObject.SetActive(false);
                this.frame.gameObject.SetActive(false);
                this.additionalConditionText.gameObject.SetActive(true);
                try
                {
                    // Parameter holds the girl id. Parse errors are caught, and the text is then
                    // hidden.
                    var id =System.Convert.ToInt32(data.Parameter);
                    var girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id ==id);
                    if (girl!=null)
                    {
                        this.frame.sprite = girl.CurrentDate >=data.Count? completeConditionSprite : notCompleteConditionSprite;
                        // {0} is the girl's localized name and {1} the number of dates required.
                        this.additionalConditionText.text = string.Format(LocalizationManager.Instance.GetLocalizedText("date_n_girl_m_times"), LocalizationManager.Instance.GetLocalizedText(girl.Name), data.Count);
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex.Message);
                    this.additionalConditionText.gameObject.SetActive(false);
                }
                break;
            case ZoneOpenConditionType.ReachDay:
                this.itemIcon.gameObject.SetActive(false);
                this.itemCount.gameObject.SetActive(false);
                this.backgroud.gameObject.SetActive(false);
                this.frame.gameObject.SetActive(false);
                this.additionalConditionText.gameObject.SetActive(true);
                this.additionalConditionText.text = string.Format(LocalizationManager.Instance.GetLocalizedText("reach_n_day"), data.Count);
                // Progress comes from MainInterface.Instance.PlayerData, while the popup's check
                // reads StaticData.Data.Profile.Day.
                this.frame.sprite = MainInterface.Instance.PlayerData.MainData.Day >= data.Count ? completeConditionSprite : notCompleteConditionSprite;
                break;
            case ZoneOpenConditionType.Items:

                // Convert.ToInt32 runs outside any try block, so a non-numeric Parameter throws
                // out of Init.
                var staticItem = StaticData.Data.Items.FirstOrDefault(x => x.Id == System.Convert.ToInt32(data.Parameter));
                if (staticItem!=null)
                {
                    this.itemIcon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(staticItem.IconResourceId).GetResource() as Sprite;
                    // The shown amount is capped at the requirement: 7 owned of 5 needed shows
                    // "5/5", and 2 owned shows "2/5".
                    this.itemCount.text = string.Format("{0}/{1}", Mathf.Min(staticItem.Count, data.Count), data.Count);
                    this.frame.sprite = staticItem.Count >= data.Count ? completeConditionSprite : notCompleteConditionSprite;
                }

                // The item layout is shown even when no item matched; the icon and count then keep
                // their prefab values.
                this.itemIcon.gameObject.SetActive(true);
                this.itemCount.gameObject.SetActive(true);
                this.backgroud.gameObject.SetActive(true);
                this.frame.gameObject.SetActive(true);
                this.additionalConditionText.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }
}
