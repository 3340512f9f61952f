/*
 * Popup shown before a zone unlocks. It lists each opening condition with a
 * UIZoneOpenCoditionElement, shows the girl unlocked with the zone, and enables the unlock button
 * only when every condition is met. On unlock it checks again, runs WriteOfConditions, sends an
 * analytics event, and calls the confirm callback. Closing calls the cancel callback.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Data;
using Data.Localization;
using Server;
using System.Linq;
using System;

/// <summary>
/// Хранит инофрмацию для показа уровня
/// </summary>
public class UnlockZoneData {
    /// <summary>
    /// May be null; Init then hides the girl icon.
    /// </summary>
    public GirlStaticData Girl;
    public ZoneData Zone;
}

/// <summary>
/// Попап открытия уровня
/// </summary>
public class UIUnlockZonePopup : UIBasePopup
{

    [SerializeField]
    Image unlockGirlIcon;

    [SerializeField]
    UIZoneOpenCoditionElement unlockElementPrefab;

    [SerializeField]
    Text zoneTitle;

    [SerializeField]
    Text openZoneDescription;

    [SerializeField]
    RectTransform openConditionsTransform;

    [SerializeField]
    Button unlockButton;

    [SerializeField]
    Button closeButton;

    [SerializeField]
    Button shadowButton;

    [SerializeField]
    Text description;

    [SerializeField]
    Text gatchaDescription;

    [SerializeField]
    RectTransform girlTransform;

    UnlockZoneData data;

    /// <summary>
    /// Обрабатывает данные
    /// </summary>
    /// <param name="weight">вес</param>
    /// <param name="data">данные</param>
    /// <param name="confirmCallback">колбек на нажатие подтвердить</param>
    /// <param name="cancelCallback">колбек на нажатие отменить</param>
    /// <param name="order">порядок</param>
    public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = default)
    {
        base.Init(weight, data, confirmCallback, cancelCallback, order);
        this.data =(UnlockZoneData)data;

        // This title uses Locale.Get, while the description below uses LocalizationManager.
        this.zoneTitle.text = Locale.Get(this.data.Zone.ZoneInfo.TitleKey);

        // The Mall zone swaps the girl block and description for the gatcha description.
        if (this.data.Zone.ZoneInfo.Id == ZoneType.Mall)
        {
            this.girlTransform.gameObject.SetActive(false);
            this.description.gameObject.SetActive(false);
            this.gatchaDescription.gameObject.SetActive(true);
        }
        else {
            this.girlTransform.gameObject.SetActive(true);
            this.description.gameObject.SetActive(true);
            this.gatchaDescription.gameObject.SetActive(false);
        }

         // One element per condition, each drawing its own state. Elements appear in the order of
         // Zone.Conditions.
         foreach (var item in this.data.Zone.Conditions)
        {
            var conditionInstnace = Instantiate(this.unlockElementPrefab, this.openConditionsTransform, false);
            conditionInstnace.Init(item);
        }

        if (this.data.Girl!=null)
        {
            // {0} is the zone title and {1} the girl name, both localized.
            this.description.text = string.Format(Core.Singleton<LocalizationManager>.Instance.GetLocalizedText("location_and_girl_unlock"), Core.Singleton<LocalizationManager>.Instance.GetLocalizedText(this.data.Zone.ZoneInfo.TitleKey), Core.Singleton<LocalizationManager>.Instance.GetLocalizedText(this.data.Girl.Name));
            this.unlockGirlIcon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(this.data.Girl.IconResourceId).GetResource() as Sprite;
        }
        else
        {
            this.unlockGirlIcon.gameObject.SetActive(false);
        }

        this.unlockButton.onClick.AddListener(OnUnlockButtonClick);
        // The state is computed once here, so the button stays disabled even if conditions are met
        // while the popup is open.
        this.unlockButton.interactable = CheckZoneConditions();

        this.closeButton.onClick.AddListener(OnCloseButtonClick);
    }

    /// <summary>
    /// Обработчик нажатия на кнопку открытия уровня
    /// </summary>
    void OnUnlockButtonClick() {
        // A second check guards against the state changing between opening the popup and the
        // click.
        if (CheckZoneConditions())
        {
            WriteOfConditions();
            // Reports the zone title from Locale.GetDefault under the "unlockZone" event.
            D2D.CreateCustom().Add("zone", Locale.GetDefault(this.data.Zone.ZoneInfo.TitleKey)).Send("unlockZone");
            // The currency is always "Items", whatever conditions the zone has.
            NewServerManager.Instance.SendEvent(new AnalyticUnlockZoneData { currency = "Items" });
            if (confirmCallback != null)
            {
                this.confirmCallback.Invoke(this);
            }
        }
    }

    /// <summary>
    /// Списывает условия
    /// </summary>
    void WriteOfConditions() {
        foreach (var item in this.data.Zone.Conditions)
        {
            switch (item.Type)
            {
                case ZoneOpenConditionType.DateGirl:
                    break;
                case ZoneOpenConditionType.Items:
                    break;
                case ZoneOpenConditionType.ReachDay:
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Проверяет условия
    /// </summary>
    bool CheckZoneConditions() {
        // Holds one entry per condition that could be evaluated; conditions that could not be
        // evaluated add nothing.
        var result = new List<bool>();
        foreach (var item in this.data.Zone.Conditions)
        {
            switch (item.Type)
            {
                case ZoneOpenConditionType.DateGirl:
                    try
                    {
                        // Parameter holds the girl id. A non-numeric value throws and is caught
                        // below.
                        var id = System.Convert.ToInt32(item.Parameter);
                        var girl = StaticData.Data.Girls.FirstOrDefault(x =>x.Id ==id);
                        if (girl!=null)
                        {
                            // A girl who is not found adds no entry, which makes the final count
                            // fall short.
                            result.Add(girl.CurrentDate>=item.Count);
                        }
                    }
                    catch (Exception)
                    {
                        Debug.LogErrorFormat("Exception when try to parse girl date open zone condition for zone = {0}", this.data.Zone.ZoneInfo.Id);
                        // A parse failure stops the scan, and the result is false.
                        return false;
                    }
                    break;
                case ZoneOpenConditionType.Items:
                    try
                    {
                        // Parameter holds the item id; Count is the amount needed.
                        int itemId = System.Convert.ToInt32(item.Parameter);
                        var staticItem = StaticData.Data.Items.FirstOrDefault(x => x.Id == itemId);
                        if (staticItem != null)
                        {
                            result.Add(staticItem.Count >= item.Count);
                        }
                    }
                    catch (Exception)
                    {
                        Debug.LogErrorFormat("Exception when try to parse item open zone condition for zone = {0}", this.data.Zone.ZoneInfo.Id);
                        return false;
                    }
                    break;
                case ZoneOpenConditionType.ReachDay:
                    // Compared with the day in StaticData.Data.Profile.
                    result.Add(StaticData.Data.Profile.Day>=item.Count);
                    break;
                default:
                    // Other condition types add nothing, so a zone that has one can never pass.
                    break;
            }
        }

        // Passes only when every condition gave true. With 3 conditions, 3 trues pass; 2 trues, or
        // 2 entries because an item was missing, fail. A zone with no conditions gives 0 == 0 and
        // passes.
        return this.data.Zone.Conditions.Count==result.Where(x=>x).Count();
    }

    /// <summary>
    /// Обрабатывает нажатие на закрытие
    /// </summary>
    void OnCloseButtonClick() {
        // Reached only from the close button.
        if (this.cancelCallback != null)
        {
            this.cancelCallback.Invoke(this);
        }
    }

}
