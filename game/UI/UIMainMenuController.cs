/*
 * Runs the controller side of the main map screen. It stores which tab the menu opens on and hands
 * itself to its window. Taps on zones, promos and events become popups whose confirm callbacks
 * call the server, shop, dialog or quest managers. While the window is shown, its Refresh is
 * subscribed to player main-data changes and the map music and ambience play; hiding removes that
 * subscription and clears the ambience. The window reads MenuButtonType during Init, so a tab set
 * by SendData after InitWindow is not applied there.
 */
using Core;
using Data;
using Data.Localization;
using Dialog;
using Map;
using Server;
using Shop;
using Sound;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UI
{
  public class UIMainMenuController : UIBaseController
  {
    /// <summary>
    /// Tab the window selects during Init. SendData sets it from its first argument, or to Map when
    /// no arguments are given.
    /// </summary>
    public UIMainMenuButtonType MenuButtonType;
    private UIMainMenuWindow window;

    protected override UIBaseWindow Window
    {
      get
      {
        return this.window;
      }
    }

    public override void InitWindow(UnityEngine.GameObject windowInst)
    {
      // Assumes the instantiated object carries a UIMainMenuWindow. The window keeps this
      // controller so promo and event elements can route their clicks back here.
      this.window = windowInst.GetComponent<UIMainMenuWindow>();
      this.window.Init(this, this.MenuButtonType);
    }

    public override void OnInit()
    {
    }

    public override void SendData(params object[] args)
    {
      base.SendData(args);
      // A non-empty args array must hold a UIMainMenuButtonType value in slot 0, or the cast
      // throws. Null or empty args fall back to the Map tab.
      if (args != null && args.Length > 0)
        this.MenuButtonType = (UIMainMenuButtonType) args[0];
      else
        this.MenuButtonType = UIMainMenuButtonType.Map;
    }

    public override void OnShowWindow()
    {
      // Every main-data change now redraws the whole window. OnHideWindow must remove this same
      // handler, or a later show adds a second subscription.
      Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged += this.window.Refresh;
      Singleton<SoundManager>.Instance.PlayMusic("map_theme");
      Singleton<SoundManager>.Instance.PlayAmbient("map_amb");
    }

    public override void OnHideWindow()
    {
      Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged -= this.window.Refresh;
      // Only the ambience is cleared; the map music started on show keeps playing.
      Singleton<SoundManager>.Instance.ClearAmbient();
    }

    /// <summary>
    /// Locked zones show a locked visit popup whose confirm unlocks the zone on the server.
    /// Available zones open the gacha popup for the mall, or a visit popup for any other zone.
    /// </summary>
    public void OnZoneClick(Zone zone, GirlStaticData girl)
    {
      Singleton<SoundManager>.Instance.PlaySound("tap_1");
      // The lookup is indexed by zone.Type, so every zone passed in needs an entry in ZonesData.
      ZoneData data = Singleton<MainInterface>.Instance.PlayerData.ZonesData[zone.Type];
      if (data.IsAvaliable)
      {
        if (zone.Data.ZoneInfo.Id == Data.ZoneType.Mall)
        {
          Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.GatchaPopup, null, 1, null, null, null);
        }
        else
        {
          if (girl == null)
          {
            // With no girl chosen, the first girl id at the zone is used. An empty list yields 0
            // from FirstOrDefault, and the lookup then finds a girl with id 0 or returns null.
            List<int> girlsAtZone = Singleton<MapGameplayManager>.Instance.GetGirlsAtZone(zone.Type);
            if (girlsAtZone != null)
            {
              int girlId = girlsAtZone.FirstOrDefault();
              girl = Data.StaticData.Data.Girls.FirstOrDefault(x => x.Id == girlId);
            }
          }
          VisitGirlPopupInfo info = new VisitGirlPopupInfo();
          info.Type = this.CheckZoneAvaliability(zone);
          info.ZoneData = data;
          info.Girls = Singleton<MapGameplayManager>.Instance.GetGirlsAtZone(zone.Type);
          info.SelectedGirl = girl;
          info.From = UIMainMenuButtonType.Map;
          // Confirming the visit popup opens the dialog screen.
          Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.VisitGirlPopup, info, 1, p => Singleton<DialogGameplayManager>.Instance.ShowDialogScreen(), null, null);
        }
      }
      else
      {
        // Null when the zone unlocks no girl; the unlock callback uses this to decide whether to
        // show the new-girl popup.
        GirlStaticData girlToUnlock = data.ZoneInfo.UnlockedGirl.HasValue ? Data.StaticData.Data.Girls.FirstOrDefault(x => x.Id == data.ZoneInfo.UnlockedGirl) : null;
        Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.VisitGirlPopup, new VisitGirlPopupInfo()
        {
          Type = VisitGirlPopupType.Locked,
          SelectedGirl = girlToUnlock,
          ZoneData = data,
          From = UIMainMenuButtonType.Map
        }, 1, confirm =>
        {
          Singleton<SoundManager>.Instance.PlaySound("zone_unlock");
          // The map is rebuilt and redrawn only inside the callback passed to UnlockZone, not when
          // the popup is confirmed.
          Singleton<NewServerManager>.Instance.UnlockZone((int) data.ZoneInfo.Id, () =>
          {
            if (girlToUnlock != null)
            {
              Singleton<MapGameplayManager>.Instance.PrepareMap();
              this.window.GetUIMap().Refresh();
              // Shown only when the zone had a girl to unlock, and only after the map has been
              // prepared and refreshed.
              Singleton<UIPopupManager>.Instance.ShowPopup(UIpopupType.NewGirlPopup, girlToUnlock, 2, null, null, null);
            }
            else
            {
              Singleton<MapGameplayManager>.Instance.PrepareMap();
              this.window.GetUIMap().Refresh();
            }
            this.window.GetUIMap().Refresh();
          });
        }, null, null);
      }
    }

    public void OnPromoClick(PromoInfo info)
    {
      // Confirm acts on the promo type and then sends a use analytic for every type, including
      // types with no case below. Cancel sends only the cancel analytic.
      Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.PromoPopup, info, 1, confirm =>
      {
        int? originShopPack;
        switch (info.Type)
        {
          case PromoType.Discount:
          case PromoType.Multiplier:
            // Goes through the window so the Shop tab is highlighted and the ads block hidden. The
            // automatic promo popup in the window opens the shop without these steps.
            this.window.OpenShop(UI.MenuButtonType.Crystals);
            break;
          case PromoType.NewPack:
            // Only the first position's origin pack is bought. When it has no pack id, the error
            // is logged and nothing is bought.
            originShopPack = info.Positions.FirstOrDefault().OriginShopPack;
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
          promo_name = info.Type.ToString()
        });
      }, cancel =>
      {
        AnalyticCancelPromoData data = new AnalyticCancelPromoData();
        data.promo_name = info.Type.ToString();
        Singleton<NewServerManager>.Instance.SendEvent(data);
      }, null);
    }

    public void OnEventClick(EventInfo info)
    {
      // Confirming opens the quests window on its event quests tab; cancel has no handler.
      Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.EventPopup, info, 1, confirm => Singleton<UIManager>.Instance.ShowWindow<UIQuestsController>(UI.MenuButtonType.EventQuests), null, null);
    }

    private VisitGirlPopupType CheckZoneAvaliability(Zone zone)
    {
      return Singleton<MapGameplayManager>.Instance.CheckZoneAvaliability(zone);
    }
  }
}
