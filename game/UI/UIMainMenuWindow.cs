/*
 * Draws the main menu: tab buttons, currency and energy readouts, the day icon, calendar and promo
 * entries, promo and event elements, and a rewarded-ad button with a cooldown timer. Init wires
 * the buttons and ads-manager events, selects the tab held by the controller, starts an ad timer
 * loop that runs once a second, and does a first Refresh. Later Refresh calls come from main-data
 * changes and rebuild the promo and event elements. The calendar popup and the top promo popup
 * appear on their own only when their PlayerPrefs flag is 1, and each clears its flag when shown.
 */
using Ads;
using Core;
using Data;
using Data.Localization;
using Map;
using Server;
using Shop;
using Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
  public class UIMainMenuWindow : UIBaseWindow
  {
    [SerializeField]
    private List<UIMainMenuButton> menuButtons;
    [SerializeField]
    private UIMapWindow mapWindow;
    [Header("TopPanel")]
    [SerializeField]
    private List<UIDayTimeSpriteAssociator> dayTimeSprites;
    [SerializeField]
    private Text dayText;
    [SerializeField]
    private Image dayIcon;
    [SerializeField]
    private Text crystallValue;
    [SerializeField]
    private Text dollarsValue;
    [SerializeField]
    private Text energyValue;
    [SerializeField]
    private Button addDollarsButton;
    [SerializeField]
    private Button addCrystalsButton;
    [SerializeField]
    private Button addEnergyButton;
    [SerializeField]
    private UIProgressBar energyProgressBar;
    [Header("Ads")]
    [SerializeField]
    private Button adsButton;
    [SerializeField]
    private Text adsTimer;
    [SerializeField]
    private GameObject adsObject;
    [SerializeField]
    private Sprite activeAdsSprite;
    [SerializeField]
    private Sprite inactiveAdsSprite;
    [Header("Promo")]
    [SerializeField]
    private UIPromoElement promoPrefab;
    [Header("Event")]
    [SerializeField]
    private UIEventElement eventPrefab;
    [Header("Calendar")]
    [SerializeField]
    private Button calendarButton;
    [SerializeField]
    private UICalendar calendar;
    [SerializeField]
    private UIPolPromo polPromo;
    [Space]
    [SerializeField]
    private RectTransform promoAndEventTransform;
    private UIMainMenuController controller;
    private List<UIPromoElement> promoElements;
    private List<UIEventElement> eventElements;
    /// <summary>
    /// Backing field for IsAdsReady. Change it only through the setter so the button sprite stays
    /// in step with it.
    /// </summary>
    private bool isAdsReady = true;

    public void Init(UIMainMenuController controller, UIMainMenuButtonType menuButtonType)
    {
      this.controller = controller;
      this.BuildTabs();
      // Listeners are removed before being added, so calling Init again does not stack duplicate
      // click handlers on these buttons.
      this.addDollarsButton.onClick.RemoveAllListeners();
      this.addDollarsButton.onClick.AddListener(this.OnAddDollarsButtonClick);
      this.addCrystalsButton.onClick.RemoveAllListeners();
      this.addCrystalsButton.onClick.AddListener(this.OnAddCrystalsButtonClick);
      this.addEnergyButton.onClick.RemoveAllListeners();
      this.addEnergyButton.onClick.AddListener(this.OnAddEnergyButtonClick);
      this.calendar.Init(this.OnCalendarButtonClick);
      this.polPromo.Init(this.OnPolButtonClick);
      // Both calls read the controller's MenuButtonType rather than the menuButtonType parameter.
      this.SetButton(controller.MenuButtonType);
      this.SetupAds(controller.MenuButtonType);
      this.adsButton.onClick.RemoveAllListeners();
      this.adsButton.onClick.AddListener(this.ShowRewardedVideo);
      Singleton<AdsManager>.Instance.onAdsReady += this.OnAdsReadyHandler;
      Singleton<AdsManager>.Instance.onAdsShowed += this.OnAdsShowedHandler;
      // If no associator matches the current day time, the icon keeps whatever sprite it already
      // had.
      if (this.dayTimeSprites != null && this.dayTimeSprites.Count > 0)
      {
        UIDayTimeSpriteAssociator spriteAssociator = this.dayTimeSprites.FirstOrDefault(x => x.DateTime == Singleton<MainInterface>.Instance.PlayerData.MainData.DayTime);
        if (spriteAssociator != null)
          this.dayIcon.sprite = spriteAssociator.Sprite;
      }
      this.dayText.text = Locale.Get("day") + " " + Singleton<MainInterface>.Instance.PlayerData.MainData.Day;
      // The timer loop re-evaluates ad readiness and the countdown text every second while it
      // runs.
      AsyncUtil.Execute(this.AdsTimer(), this, null);
      // Turns the button inactive. From here, only the timer loop and the ads-ready event turn it
      // back on, and both go through the setter's checks.
      this.IsAdsReady = false;
      this.mapWindow.Init(controller);
      this.Refresh();
    }

    /// <summary>
    /// No prefab is drawn here: a window without tab buttons gets one per UIMainMenuButtonType,
    /// its button named after the tab, and a day icon per time of day.
    /// </summary>
    private void BuildTabs()
    {
      // Because of this early return, day-time sprites are added only alongside generated tabs.
      if (this.menuButtons.Count > 0)
        return;
      foreach (UIMainMenuButtonType type in Enum.GetValues(typeof (UIMainMenuButtonType)))
      {
        UIMainMenuButton tab = new GameObject(type.ToString()).AddComponent<UIMainMenuButton>();
        tab.transform.SetParent(this.transform, false);
        tab.Type = type;
        tab.transform.Find("button").name = type.ToString();
        this.menuButtons.Add(tab);
      }
      foreach (DayTimeType dayTime in Enum.GetValues(typeof (DayTimeType)))
        this.dayTimeSprites.Add(new UIDayTimeSpriteAssociator()
        {
          DateTime = dayTime,
          Sprite = Resources.Load<Sprite>(dayTime.ToString())
        });
    }

    public override void Refresh()
    {
      ProfileStaticData profile = Data.StaticData.Data.Profile;
      // Currency and energy values come from the static profile data.
      this.dollarsValue.text = profile.SoftCurrency.ToString();
      this.crystallValue.text = profile.HardCurrency.ToString();
      // With 7 energy and a maximum of 10, this shows 7/10 and fills the bar to 0.7, and the
      // add-energy button stays visible. At 10/10 the button is hidden.
      this.energyValue.text = string.Format("{0}/{1}", profile.CurrentEnergy, Data.StaticData.Data.Consts.MaxEnergyCount);
      this.energyProgressBar.SetProgress((float) profile.CurrentEnergy / (float) Data.StaticData.Data.Consts.MaxEnergyCount);
      this.addEnergyButton.gameObject.SetActive(profile.CurrentEnergy < Data.StaticData.Data.Consts.MaxEnergyCount);
      // This method runs on every main-data change, so the element rebuild and the popup checks
      // below repeat each time. The PlayerPrefs flags keep those popups from showing again.
      this.mapWindow.Refresh();
      this.RefreshPromoAndEvents();
      this.RefreshCalendarPopup();
    }

    public UIMapWindow GetUIMap()
    {
      return this.mapWindow;
    }

    private void OnCalendarButtonClick()
    {
      Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CalendarPopup, null, 1, null, null, null);
    }

    private void OnPolButtonClick()
    {
      Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.PolPopup, null, 1, null, null, null);
    }

    private void RefreshPromoAndEvents()
    {
      // Old elements are destroyed and the list recreated, so each refresh ends with one element
      // per active promo and one per active event.
      if (this.promoElements != null && this.promoElements.Count > 0)
      {
        foreach (UIPromoElement promoElement in this.promoElements)
          UnityEngine.Object.Destroy(promoElement.gameObject);
        this.promoElements.Clear();
      }
      this.promoElements = new List<UIPromoElement>();
      foreach (PromoInfo info in Data.StaticData.Data.Promo.Where(x => x.IsActive))
      {
        UIPromoElement uiPromoElement = UnityEngine.Object.Instantiate(this.promoPrefab, this.promoAndEventTransform, false);
        uiPromoElement.Init(info, this.controller.OnPromoClick);
        this.promoElements.Add(uiPromoElement);
      }
      if (this.eventElements != null && this.eventElements.Count > 0)
      {
        foreach (UIEventElement eventElement in this.eventElements)
          UnityEngine.Object.Destroy(eventElement.gameObject);
        this.eventElements.Clear();
      }
      this.eventElements = new List<UIEventElement>();
      foreach (EventInfo info in Data.StaticData.Data.Events.Where(x => x.IsActive))
      {
        UIEventElement eventElement = UnityEngine.Object.Instantiate(this.eventPrefab, this.promoAndEventTransform, false);
        eventElement.Init(info, this.controller.OnEventClick);
        this.eventElements.Add(eventElement);
      }
      // During the map tutorial the automatic promo popup is held back, but the elements above are
      // still rebuilt.
      if (Singleton<TutorialManager>.Instance.CurrentTutorial == Tutorial.TutorialType.Map)
        return;
      this.ShowPromoOrEventsPopup();
    }

    private void RefreshCalendarPopup()
    {
      this.calendar.Refresh();
      this.ShowCalendarPopup();
    }

    private void ShowCalendarPopup()
    {
      // The popup needs at least one reward ready to claim, an available calendar and the flag set
      // to 1. Clearing the flag makes it show once, until the flag is set to 1 again.
      bool canClaimReward = Data.StaticData.Data.DailyRewards.Count(x => x.State == DailyRewardState.ReadyForClaim) > 0 && Data.StaticData.Data.Profile.IsCalendarAvaliable;
      if (PlayerPrefs.GetInt("ShowCalendarPopup") != 1 || !canClaimReward)
        return;
      PlayerPrefs.SetInt("ShowCalendarPopup", 0);
      Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CalendarPopup, null, 1, null, null, null);
    }

    private void ShowPromoOrEventsPopup()
    {
      // The ordering is ascending, so the active promo with the lowest Priority value wins. For
      // example, priorities 3 and 1 pick the promo with 1.
      PromoInfo activePromo = Data.StaticData.Data.Promo.Where(x => x.IsActive).OrderBy(x => x.Priority).FirstOrDefault();
      if (activePromo == null || PlayerPrefs.GetInt("ShowPromoPopup") != 1)
        return;
      PlayerPrefs.SetInt("ShowPromoPopup", 0);
      Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.PromoPopup, activePromo, 2, confirm =>
      {
        int? originShopPack;
        switch (activePromo.Type)
        {
          case PromoType.Discount:
          case PromoType.Multiplier:
            // Opens the shop window directly, without OpenShop's tab highlight and ads hiding that
            // the controller's OnPromoClick gets.
            Singleton<UIManager>.Instance.ShowWindow<UIShopController>(MenuButtonType.Crystals, true);
            break;
          case PromoType.NewPack:
            // Follows the same pack rule as the controller: only the first position's origin pack
            // is bought.
            originShopPack = activePromo.Positions.FirstOrDefault().OriginShopPack;
            if (originShopPack.HasValue)
            {
              int shopPackId = originShopPack.Value;
              Singleton<ShopManager>.Instance.BuyProduct(Data.StaticData.Data.ShopPacks.FirstOrDefault(x => x.Id == shopPackId), null);
              break;
            }
            UnityEngine.Debug.LogErrorFormat("ShopPacks does not have id {0}", originShopPack);
            break;
        }
        Singleton<NewServerManager>.Instance.SendEvent(new AnalyticUsePromoData()
        {
          promo_name = activePromo.Type.ToString()
        });
      }, cancel =>
      {
        AnalyticCancelPromoData data = new AnalyticCancelPromoData();
        data.promo_name = activePromo.Type.ToString();
        Singleton<NewServerManager>.Instance.SendEvent(data);
      }, null);
    }

    private void ShowRewardedVideo()
    {
      ResourcesTimeData resourcesTimeData = Singleton<AdsManager>.Instance.GetResourcesTimeData();
      // Clicks during a cooldown are ignored, meaning level is above 0 and the next allowed time
      // is still in the future. Level 0 skips the time check, and IsAdsReady is not consulted.
      if (resourcesTimeData.level > 0 && resourcesTimeData.GetNextTime() - DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow) > 0.0)
        return;
      Singleton<AdsManager>.Instance.ShowRewardedVideo(AdsManager.AdsRewardType.resources);
    }

    private void OnAdsReadyHandler(bool isReady)
    {
      this.IsAdsReady = isReady;
    }

    /// <summary>
    /// Setting true is ignored unless the ads manager reports ready and either level is 0 or the
    /// next allowed time has passed. Setting false always applies. For example, level 2 with the
    /// next time 90 seconds away keeps the button inactive even when the ready event passes true.
    /// </summary>
    public bool IsAdsReady
    {
      get
      {
        return this.isAdsReady;
      }
      set
      {
        if (this.isAdsReady == value)
          return;
        if (value && !Singleton<AdsManager>.Instance.IsReady())
          return;
        ResourcesTimeData resourcesTimeData = Singleton<AdsManager>.Instance.GetResourcesTimeData();
        if (value && resourcesTimeData.level > 0 && resourcesTimeData.GetNextTime() - DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow) > 0.0)
          return;
        this.isAdsReady = value;
        // The sprite changes only when the stored value actually changes, because equal values
        // return early.
        this.adsButton.GetComponent<Image>().sprite = !value ? this.inactiveAdsSprite : this.activeAdsSprite;
      }
    }

    private void OnAdsShowedHandler(bool result, AdsManager.AdsRewardType type)
    {
    }

    /// <summary>
    /// Each pass reads the cooldown data. Level 0, or a next time already passed, marks ads ready
    /// and hides the countdown. Otherwise the button is set inactive and the remaining time is
    /// shown. For example, 125 seconds left becomes a TimeSpan of 2 minutes 5 seconds, which
    /// TimeSpanUtil formats.
    /// </summary>
    private IEnumerator AdsTimer()
    {
      while (true)
      {
        ResourcesTimeData timeData = Singleton<AdsManager>.Instance.GetResourcesTimeData();
        if (timeData.level == 0)
        {
          this.IsAdsReady = true;
          // The isActiveAndEnabled checks avoid calling SetActive every second when the timer is
          // already in the wanted state.
          if (this.adsTimer.isActiveAndEnabled)
            this.adsTimer.gameObject.SetActive(false);
        }
        else if (timeData.GetNextTime() - DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow) < 0.0)
        {
          this.IsAdsReady = true;
          if (this.adsTimer.isActiveAndEnabled)
            this.adsTimer.gameObject.SetActive(false);
        }
        else
        {
          // A remaining time of exactly zero lands here and shows a zero countdown for one tick,
          // although ShowRewardedVideo already accepts a click at zero.
          this.IsAdsReady = false;
          if (!this.adsTimer.isActiveAndEnabled)
            this.adsTimer.gameObject.SetActive(true);
          TimeSpan time = TimeSpan.FromSeconds((double) (timeData.GetNextTime() - DateDimeUtil.ConvertToUnixTimestamp(DateTime.UtcNow)));
          this.adsTimer.text = TimeSpanUtil.GetString(time);
        }
        yield return new WaitForSeconds(1f);
      }
    }

    private void SetupAds(UIMainMenuButtonType buttonType)
    {
      // The ads block is visible only on the Map tab. On other tabs, ad readiness is left as it
      // was.
      this.adsObject.gameObject.SetActive(buttonType == UIMainMenuButtonType.Map);
      if (buttonType != UIMainMenuButtonType.Map)
        return;
      this.IsAdsReady = Singleton<AdsManager>.Instance.IsReady();
    }

    /// <summary>
    /// Called from Init. It hooks every tab's click handler and marks the initial tab selected
    /// without clearing the other tabs. It then plays that tab's sound and opens its window. The
    /// Map case also starts the map tutorial, updates the map and hides the five other menu
    /// windows.
    /// </summary>
    private void SetButton(UIMainMenuButtonType type)
    {
      foreach (UIMainMenuButton menuButton in this.menuButtons)
      {
        menuButton.Init(this.OnMenuButtonClick);
        if (menuButton.Type == type)
          menuButton.SetState(UIMenuButtonState.Selected);
      }
      switch (type)
      {
        case UIMainMenuButtonType.Map:
          Singleton<SoundManager>.Instance.PlaySound("tap_map");
          Singleton<TutorialManager>.Instance.StartTutorial(Tutorial.TutorialType.Map);
          Singleton<MapGameplayManager>.Instance.UpdateMap();
          Singleton<UIManager>.Instance.HideWindow<UIPhoneController>();
          Singleton<UIManager>.Instance.HideWindow<UIShopController>();
          Singleton<UIManager>.Instance.HideWindow<UIPersonalController>();
          Singleton<UIManager>.Instance.HideWindow<UIQuestsController>();
          Singleton<UIManager>.Instance.HideWindow<UIDialogController>();
          break;
        case UIMainMenuButtonType.Phone:
          Singleton<SoundManager>.Instance.PlaySound("tap_phone");
          Singleton<UIManager>.Instance.ShowWindow<UIPhoneController>(MenuButtonType.Photos);
          break;
        case UIMainMenuButtonType.Shop:
          Singleton<SoundManager>.Instance.PlaySound("tap_shop");
          Singleton<UIManager>.Instance.ShowWindow<UIShopController>(MenuButtonType.Sales);
          break;
        case UIMainMenuButtonType.Profile:
          Singleton<SoundManager>.Instance.PlaySound("tap_book");
          Singleton<UIManager>.Instance.ShowWindow<UIPersonalController>(MenuButtonType.Skills);
          break;
        case UIMainMenuButtonType.Quest:
          Singleton<SoundManager>.Instance.PlaySound("tap_quest");
          Singleton<UIManager>.Instance.ShowWindow<UIQuestsController>(MenuButtonType.NormalQuests);
          break;
      }
    }

    private void OnAddDollarsButtonClick()
    {
      this.OpenShop(MenuButtonType.Cash);
    }

    private void OnAddCrystalsButtonClick()
    {
      this.OpenShop(MenuButtonType.Crystals);
    }

    private void OnPromoGetted()
    {
    }

    private void OnPromoClick()
    {
    }

    private void OnAddEnergyButtonClick()
    {
      // The player's main data; its HardCurrency decides whether the refill can be paid directly.
      Maindata mainData = Singleton<MainInterface>.Instance.PlayerData.MainData;
      D2D.CreateCustom().Add("from", "addEnergyButton").Send("showBuyEnergy");
      Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.BuyEnergyPopup, new BuyPopupInfo()
      {
        TitleKey = "buy_energy",
        DescriptionKey = "buy_energy_short_description",
        Cost = Data.StaticData.Data.Consts.EnergyRefillCost
      }, 1, confirmP =>
      {
        // When the popup was confirmed through its ads option, this returns without buying.
        if (((UIBuyEnergyPopup) confirmP).IsAdsConfirm)
          return;
        // Asks the server to refill energy; the buy analytic is sent from the refill callback.
        Action buyAction = () => Singleton<NewServerManager>.Instance.RefillEnergy(() =>
        {
          D2D.CreateCustom().Add("from", "addEnergyButton").Send("buyEnergy");
        });
        if (mainData.HardCurrency >= Data.StaticData.Data.Consts.EnergyRefillCost)
        {
          buyAction();
        }
        else
        {
          Action openShopAction = null;
          // Declared first and assigned afterwards so the lambda can call itself. Each time the
          // crystal shop popup is confirmed while the player is still short, the tooltip and shop
          // appear again.
          openShopAction = () =>
          {
            // With a cost of 50 and 30 crystals, the shortfall of 20 is formatted into the
            // tooltip.
            Singleton<TooltipManager>.Instance.ShowFloatingTooltip(string.Format(Locale.Get("not_enough_crystalls_description"), Data.StaticData.Data.Consts.EnergyRefillCost - mainData.HardCurrency), 6f);
            Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 1, shopP =>
            {
              // Crystals are read again after the shop popup is confirmed, so a purchase made
              // there can complete the refill.
              if (mainData.HardCurrency >= Data.StaticData.Data.Consts.EnergyRefillCost)
                buyAction();
              else
                openShopAction();
            }, null, null);
          };
          openShopAction();
        }
      }, null, null);
    }

    public void OpenShop(MenuButtonType type)
    {
      // Hides the ads block and highlights only the Shop tab before opening the shop on the
      // requested tab.
      this.SetupAds(UIMainMenuButtonType.Shop);
      this.menuButtons.ForEach(button => button.SetState(button.Type == UIMainMenuButtonType.Shop ? UIMenuButtonState.Selected : UIMenuButtonState.NotSelected));
      Singleton<UIManager>.Instance.ShowWindow<UIShopController>(type, true);
    }

    /// <summary>
    /// Later tab clicks come here. Every tab is cleared before the clicked one is selected, no tap
    /// sound is played, and the map tutorial is not started.
    /// </summary>
    private void OnMenuButtonClick(UIMainMenuButton btn)
    {
      foreach (UIMainMenuButton menuButton in this.menuButtons)
        menuButton.SetState(UIMenuButtonState.NotSelected);
      btn.SetState(UIMenuButtonState.Selected);
      switch (btn.Type)
      {
        case UIMainMenuButtonType.Phone:
          Singleton<UIManager>.Instance.ShowWindow<UIPhoneController>(MenuButtonType.Photos);
          break;
        case UIMainMenuButtonType.Map:
          Singleton<MapGameplayManager>.Instance.UpdateMap();
          Singleton<UIManager>.Instance.HideWindow<UIPhoneController>();
          Singleton<UIManager>.Instance.HideWindow<UIShopController>();
          Singleton<UIManager>.Instance.HideWindow<UIPersonalController>();
          Singleton<UIManager>.Instance.HideWindow<UIQuestsController>();
          Singleton<UIManager>.Instance.HideWindow<UIDialogController>();
          break;
        case UIMainMenuButtonType.Profile:
          Singleton<UIManager>.Instance.ShowWindow<UIPersonalController>(MenuButtonType.Skills);
          break;
        case UIMainMenuButtonType.Shop:
          Singleton<UIManager>.Instance.ShowWindow<UIShopController>(MenuButtonType.Sales);
          break;
        case UIMainMenuButtonType.Quest:
          Singleton<UIManager>.Instance.ShowWindow<UIQuestsController>(MenuButtonType.NormalQuests);
          break;
      }
      // Runs after the switch so the ads block follows the newly selected tab.
      this.SetupAds(btn.Type);
    }

    private void OnDestroy()
    {
      // Removes this window's handlers from the ads manager singleton, then stops any coroutines
      // running on this component.
      Singleton<AdsManager>.Instance.onAdsReady -= this.OnAdsReadyHandler;
      Singleton<AdsManager>.Instance.onAdsShowed -= this.OnAdsShowedHandler;
      this.StopAllCoroutines();
    }

    [Serializable]
    private class UIDayTimeSpriteAssociator
    {
      /// <summary>
      /// Time of day this sprite is used for, matched against main data's DayTime during Init.
      /// </summary>
      public DayTimeType DateTime;
      public Sprite Sprite;
    }
  }
}
