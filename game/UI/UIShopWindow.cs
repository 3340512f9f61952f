/*
 * Shop window that connects UIShopView to UIShopController. Init gives the view the tab-click
 * handler and passes itself as the view's delegate, then refreshes. The delegate queries are
 * answered directly from the controller.
 */
using System.Collections.Generic;
using Data;
using Sound;
using UnityEngine;

namespace UI
{
    public class UIShopWindow : UIBaseWindow, UIShopViewDelegate
    {
        private UIShopController controller;
        [SerializeField]
        private UIShopView shopView;

        public void Init(UIShopController controller)
        {
            D2D.Send("openShop");
            this.controller = controller;
            shopView.Init(OnMenuButtonClick, this);
            Refresh();
        }

        public bool IsButtonActive(MenuButtonType type) => controller.IsButtonActive(type);

        public MenuButtonType GetCurrentButtonType() => controller.MenuButtonType;

        /// <summary>
        /// Returns the controller's pack list for the tab, or null for any other type.
        /// </summary>
        public List<ShopPackInfo> GetData(MenuButtonType type)
        {
            switch (type)
            {
                case MenuButtonType.Cash:
                    return controller.cash;
                case MenuButtonType.Crystals:
                    return controller.crystals;
                case MenuButtonType.Sales:
                    return controller.sales;
                default:
                    return null;
            }
        }

        public void OnProductBuyClick(ShopPackInfo info)
        {
            controller.OnProductBuyClick(info);
        }

        /// <summary>
        /// Packs are set on the controller first, so the tab states and panels read the current
        /// lists.
        /// </summary>
        public override void Refresh()
        {
            controller.SetShopPacks();
            shopView.RefreshMenuButtons();
            shopView.SetPanels();
        }

        /// <summary>
        /// Switching tabs plays the tap sound, stores the new type on the controller and rebuilds
        /// everything through Refresh.
        /// </summary>
        private void OnMenuButtonClick(UIMenuButton button)
        {
            Core.Singleton<SoundManager>.Instance.PlaySound("tap_internal_menu");
            controller.MenuButtonType = button.Type;
            Refresh();
        }
    }
}
