/*
 * Drives the shop window: it sorts the active shop packs into the sales, cash and crystals lists,
 * picks which of those tabs opens, and passes purchases to the shop manager. SendData fills the
 * lists through SetShopPacks before IsButtonActive reads them. The window refreshes on player main
 * data changes while shown and after each purchase callback.
 */
using UnityEngine;
using Data;
using System.Linq;
using Shop;
using Server;

namespace UI {
  public class UIShopController : UIBaseController {
    private UIShopWindow window;

    [HideInInspector] public MenuButtonType MenuButtonType;

    [Header("UI Animation")]
    [SerializeField] private UIAnimation animation;

    protected override UIBaseWindow Window { get { return window; } }

    public override void InitWindow(GameObject windowInst) {
      // Any tab other than the three shop tabs is replaced by Sales.
      if (MenuButtonType != MenuButtonType.Sales
        && MenuButtonType != MenuButtonType.Cash && MenuButtonType != MenuButtonType.Crystals) {
        MenuButtonType = MenuButtonType.Sales;
      }

      window = windowInst.GetComponent<UIShopWindow>();

      window.Init(this);
      animation = window.GetComponent<UIAnimation>();

      if (animation != null) {
        animation.Init();
      }
    }

    public override void OnInit() {
      
    }

    public override void OnShowWindow(){
      Core.Singleton<NewServerManager>.Instance.SendEvent(new AnalyticShowUIScreenData() { screen_name = "shop_screen" });

      Core.Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged += window.Refresh;

      if (animation != null) {
        animation.PlayAnimation(UIAnimationType.Showing);
      }
    }

    public override void OnHideWindow() {
      Core.Singleton<MainInterface>.Instance.PlayerData.MainData.OnMainDataChanged -= window.Refresh;
    }

    public override void SendData(params object[] args) {
      bool openDefault = false;
      base.SendData(args);

      if (args != null && args.Length > 0)
      {
        // The optional second argument, openDefault, keeps the requested tab even when there are
        // no sales.
        MenuButtonType = (MenuButtonType)args[0];
        if(args.Length > 1)
        {
          openDefault = (bool)args[1];
        }
      }
      else
      {
        MenuButtonType = MenuButtonType.Sales;
      }

      SetShopPacks();

      // Traced: args (Cash) with no sales ends on Crystals, because the first check sets Sales and
      // the second moves an empty Sales to Crystals. Args (Cash, true) with no sales keeps Cash.
      // Crystals itself is never checked for packs.
      if (!openDefault && !IsButtonActive(MenuButtonType.Sales))
      {
        MenuButtonType = MenuButtonType.Sales;
      }

      if (!IsButtonActive(MenuButtonType.Sales) && MenuButtonType == MenuButtonType.Sales)
      {
        MenuButtonType = MenuButtonType.Crystals;
      }
    }

    public bool IsButtonActive(MenuButtonType type)
    {
      switch (type)
      {
        case MenuButtonType.Cash:
          return cash.Count > 0;
        case MenuButtonType.Crystals:
          return crystals.Count > 0;
        case MenuButtonType.Sales:
          // Only the three shop tabs can report active; every other type reports false.
          return sales.Count > 0;
        default:
          return false;
      }
    }

    public void OnTestProductBuyClick() {
      Core.Singleton<ShopManager>.Instance.BuyTestProduct();
    }

    public void OnProductBuyClick(ShopPackInfo info) {
      // The window refreshes whatever result reaches the callback.
      Core.Singleton<ShopManager>.Instance.BuyProduct(info, (result) => {
        window.Refresh();
      });
    }

    public void SetShopPacks() {
      var activePromos = PromoUtils.Convert(StaticData.Data.Promo.Where(x => x.IsActive).Select(p => p.Type).ToList());
      // Sales are active starter packs that are not marked "true" in PlayerPrefs under their
      // Google Play id. All three lists sort by price, with the dollar sign removed before the
      // integer conversion.
      sales = StaticData.Data.ShopPacks.Where(shopPack => shopPack.Type == ShopPackType.StarterPack 
      && PlayerPrefs.GetString(shopPack.GooglePlayId, "") != "true"
      && shopPack.IsActive).OrderBy(shopPack => shopPack.Price.Replace("$", "").TryToInt()).ToList();
      // Currency packs are listed only when their promo type is among the active promos. This sort
      // key also logs each price.
      cash = StaticData.Data.ShopPacks.Where(shopPack => shopPack.Type == ShopPackType.SoftCurrency 
      && shopPack.IsActive && activePromos.Contains(shopPack.PromoType)).OrderBy(shopPack => {
        Debug.Log(shopPack.Price); 
        return shopPack.Price.Replace("$", "").TryToInt(); }).ToList();
      crystals = StaticData.Data.ShopPacks.Where(shopPack => shopPack.Type == ShopPackType.HardCurrency 
      && shopPack.IsActive && activePromos.Contains(shopPack.PromoType)).OrderBy(shopPack => shopPack.Price.Replace("$", "").TryToInt()).ToList();
    }

    /// <summary>
    /// The lists start empty, so IsButtonActive reports false for every tab before SetShopPacks
    /// runs.
    /// </summary>
    [HideInInspector] public System.Collections.Generic.List<ShopPackInfo> sales = new System.Collections.Generic.List<ShopPackInfo>();
    [HideInInspector] public System.Collections.Generic.List<ShopPackInfo> cash = new System.Collections.Generic.List<ShopPackInfo>();
    [HideInInspector] public System.Collections.Generic.List<ShopPackInfo> crystals = new System.Collections.Generic.List<ShopPackInfo>();
  }

  /// <summary>
  /// Serializable so that its type, profit and sprite can be set in the Unity inspector.
  /// </summary>
  [System.Serializable]
  public class UIShopPackValueSprite {
    public ShopPackType Type;
    public float Profit;
    public Sprite Sprite;
  }
}
