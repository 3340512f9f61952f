/*
 * Sorts active shop packs into three tabs (unbought starter packs as sales, soft currency packs
 * and hard currency packs), each ordered by price, and shows them through a shop view. The view
 * reads tab state back through the delegate methods IsButtonActive, GetData and
 * GetCurrentButtonType. Refresh reloads the lists, picks a tab and redraws the view, so it runs on
 * Init and on every tab click. Purchases go through ShopManager, and the confirm callback fires
 * once the purchase reports back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Shop;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Data;
using Sound;

public class UICrystallShopPopup : UIBasePopup, UIShopViewDelegate
{
    #region Inspector

    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button shadowButton;
    [SerializeField]
    private UIShopView shopView;

    #endregion

    /// <summary>
    /// The three lists are replaced by SetShopPacks on each refresh, so GetData hands out the list
    /// built by the latest refresh.
    /// </summary>
    List<ShopPackInfo> sales = new List<ShopPackInfo>();
    List<ShopPackInfo> cash = new List<ShopPackInfo>();
    List<ShopPackInfo> crystals = new List<ShopPackInfo>();

    /// <summary>
    /// Set from the popup data, by menu clicks, or by the fallback from an empty sales tab in
    /// Refresh.
    /// </summary>
    MenuButtonType currentButtonType;

    public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null)
    {
        base.Init(weight, data, confirmCallback, cancelCallback, order);

        if (data != null)
        {
            // The data is parsed from its string form, so an enum value or its name both work;
            // anything else throws.
            currentButtonType = (MenuButtonType)Enum.Parse(typeof(MenuButtonType), data.ToString());
        }
        else
        {
            currentButtonType = MenuButtonType.Sales;
        }

        // The view gets its click handler and this delegate before Refresh redraws it.
        shopView.Init(OnMenuButtonClick, this);
        
        Refresh();

        closeButton.onClick.AddListener(OnCancel);
        shadowButton.onClick.AddListener(OnCancel);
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
                return sales.Count > 0;
        }
        // Any tab type not listed above counts as inactive.
        return false;
    }

    public MenuButtonType GetCurrentButtonType()
    {
        return currentButtonType;
    }

    public List<ShopPackInfo> GetData(MenuButtonType type)
    {
        switch (type)
        {
            case MenuButtonType.Cash:
                return cash;
            case MenuButtonType.Crystals:
                return crystals;
            case MenuButtonType.Sales:
                return sales;
        }
        // Unknown tab types yield null rather than an empty list.
        return null;
    }

    public void OnProductBuyClick(ShopPackInfo info)
    {
        ShopManager.Instance.BuyProduct(info, OnProductBuy);
    }

    private void SetShopPacks()
    {
        // Soft and hard currency packs are only listed when their promo type is currently active.
        var activePromos = PromoUtils.Convert(StaticData.Data.Promo.Where(x => x.IsActive).Select(p => p.Type).ToList());

        // A starter pack is hidden once PlayerPrefs holds "true" under its GooglePlayId. Prices
        // are compared as integers after stripping "$", so "$4" sorts before "$10" instead of in
        // string order.
        sales = StaticData.Data.ShopPacks.Where(shopPack => shopPack.Type == ShopPackType.StarterPack 
        && PlayerPrefs.GetString(shopPack.GooglePlayId, "") != "true" 
        && shopPack.IsActive).OrderBy(shopPack => StringUtil.TryToInt(shopPack.Price.Replace("$",""), 0)).ToList();

        cash = StaticData.Data.ShopPacks.Where(shopPack => shopPack.Type == ShopPackType.SoftCurrency && shopPack.IsActive && activePromos.Contains(shopPack.PromoType)).OrderBy(shopPack =>
        {
            // Logs each soft currency price as it is compared while sorting.
            Debug.Log(shopPack.Price);
            return StringUtil.TryToInt(shopPack.Price.Replace("$", ""), 0);
        }).ToList();
        crystals = StaticData.Data.ShopPacks.Where(shopPack => shopPack.Type == ShopPackType.HardCurrency && shopPack.IsActive && activePromos.Contains(shopPack.PromoType)).OrderBy(shopPack => StringUtil.TryToInt(shopPack.Price.Replace("$", ""), 0)).ToList();
    }

    private void OnMenuButtonClick(UIMenuButton button)
    {
        SoundManager.Instance.PlaySound("tap_internal_menu");
        // The tab is changed before Refresh, so the sales fallback can still override a click on
        // an empty sales tab.
        currentButtonType = button.Type;
        Refresh();
    }

    /// <summary>
    /// The callback fires whether the purchase succeeded or failed, so callers have to check the
    /// balance themselves.
    /// </summary>
    private void OnProductBuy(bool success)
    {
        if (success)
        {
            if (confirmCallback != null)
            {
                confirmCallback(this);
            }
        }
        else
        {
            if (confirmCallback != null)
            {
                confirmCallback(this);
            }
        }
    }

    private void OnCancel()
    {
        if (cancelCallback != null)
        {
            cancelCallback(this);
        }
    }

    /// <summary>
    /// Packs are reloaded on every refresh so changed pack states appear when switching tabs.
    /// </summary>
    private void Refresh()
    {
        // Must run first, because the fallback check below reads the freshly built lists.
        SetShopPacks();

        // An empty sales tab falls back to crystals so the shop never opens on an empty page.
        if (currentButtonType == MenuButtonType.Sales && !IsButtonActive(MenuButtonType.Sales))
        {
            currentButtonType = MenuButtonType.Crystals;
        }

        // The view redraws only after the final tab is settled.
        shopView.RefreshMenuButtons();
        shopView.SetPanels();
    }
}
