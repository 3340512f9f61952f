/*
 * Builds and switches the shop's three tabbed panels. Init makes sure tab buttons exist, wires
 * each one to the click callback and stores the delegate that every later call reads.
 * RefreshMenuButtons sets each tab's state from the delegate. SetPanels destroys the current
 * cards, builds new ones for the current tab from the delegate's pack list and shows only that
 * tab's panel. The elements list holds the cards of whichever panel was built last.
 */
using System;
using System.Collections.Generic;
using Core;
using Data;
using Shop;
using UnityEngine;

namespace UI
{
    public class UIShopView : MonoBehaviour
    {
        /// <summary>
        /// Crystals and Cash cards are built from this prefab; Sales cards use the sales prefab
        /// below.
        /// </summary>
        [SerializeField]
        private UIShopElement shopElementPrefab;
        [SerializeField]
        private UIShopSalesElements shopSalesElementPrefab;
        [SerializeField]
        [Header("Top Menu")]
        private List<UIMenuButton> menuButtons;
        [SerializeField]
        [Header("Sales")]
        private RectTransform salesPanel;
        [SerializeField]
        private RectTransform salesTransform;
        [SerializeField]
        [Header("Crystals")]
        private RectTransform crystalsPanel;
        [SerializeField]
        private RectTransform crystalsTransform;
        [SerializeField]
        [Header("Cash")]
        private RectTransform cashPanel;
        [SerializeField]
        private RectTransform cashTransform;

        private UIShopViewDelegate shopViewDelegate;
        /// <summary>
        /// Cards of the most recently built panel, shared by all tabs; SetPanels empties it before
        /// each rebuild.
        /// </summary>
        List<UIBaseShopElement> elements = new List<UIBaseShopElement>();

        /// <summary>
        /// The delegate must be stored before RefreshMenuButtons or SetPanels run, since both read
        /// it.
        /// </summary>
        public void Init(Action<UIMenuButton> callback, UIShopViewDelegate shopViewDelegate)
        {
            // Tabs are built before the ForEach, so generated buttons also receive the callback.
            BuildTabs();
            menuButtons.ForEach(button => button.Init(callback));
            this.shopViewDelegate = shopViewDelegate;
        }

        /// <summary>
        /// No prefab is drawn here: a view without tab buttons gets one per panel, clicked through
        /// its own Button, and each panel takes in the container its cards go under.
        /// </summary>
        private void BuildTabs()
        {
            if (menuButtons.Count > 0)
                return;
            // One tab per panel, named after its type and added under this view.
            foreach (MenuButtonType type in new[] { MenuButtonType.Sales, MenuButtonType.Crystals, MenuButtonType.Cash })
            {
                UIMenuButton tab = new GameObject(type.ToString()).AddComponent<UIMenuButton>();
                tab.transform.SetParent(transform, false);
                tab.Type = type;
                menuButtons.Add(tab);
            }
            // Each card container is moved into its panel with its local layout values kept, so
            // toggling a panel also toggles its cards.
            salesTransform.SetParent(salesPanel, false);
            crystalsTransform.SetParent(crystalsPanel, false);
            cashTransform.SetParent(cashPanel, false);
        }

        public void RefreshMenuButtons()
        {
            menuButtons.ForEach(menuButton =>
            {
                // Inactive takes priority over Selected: a tab that is current but not active
                // still shows as Inactive.
                if (!shopViewDelegate.IsButtonActive(menuButton.Type))
                {
                    menuButton.SetState(MenuButtonState.Inactive, false);
                }
                else if (menuButton.Type == shopViewDelegate.GetCurrentButtonType())
                {
                    menuButton.SetState(MenuButtonState.Selected, false);
                }
                else
                {
                    menuButton.SetState(MenuButtonState.NotSelected, false);
                }
            });
        }

        public void SetPanels()
        {
            // Unity defers Destroy to the end of the frame, but the list is cleared right away, so
            // UpdateElements below starts at index 0 and instantiates one card per pack.
            elements.ForEach(element => Destroy(element.gameObject));
            elements.Clear();

            // Only the current tab's panel stays visible and missing panels are skipped; a type
            // outside the three cases leaves the panels as they were once the old cards are
            // removed.
            switch (shopViewDelegate.GetCurrentButtonType())
            {
                case MenuButtonType.Sales:
                    UpdateSales();

                    if (salesPanel != null)
                        salesPanel.gameObject.SetActive(true);

                    if (crystalsPanel != null)
                        crystalsPanel.gameObject.SetActive(false);

                    if (cashPanel != null)
                        cashPanel.gameObject.SetActive(false);
                    break;

                case MenuButtonType.Crystals:
                    UpdateCrystals();

                    if (salesPanel != null)
                        salesPanel.gameObject.SetActive(false);

                    if (crystalsPanel != null)
                        crystalsPanel.gameObject.SetActive(true);

                    if (cashPanel != null)
                        cashPanel.gameObject.SetActive(false);

                    break;

                case MenuButtonType.Cash:
                    UpdateCash();

                    if (salesPanel != null)
                        salesPanel.gameObject.SetActive(false);

                    if (crystalsPanel != null)
                        crystalsPanel.gameObject.SetActive(false);

                    if (cashPanel != null)
                        cashPanel.gameObject.SetActive(true);

                    break;
            }
        }

        private void UpdateSales()
        {
            // Sales packs are built as StarterPack, which selects the sales card prefab and its
            // Init.
            UpdateElements(ShopPackType.StarterPack, salesTransform,
                shopViewDelegate.GetData(MenuButtonType.Sales));
        }

        private void UpdateCrystals()
        {
            UpdateElements(ShopPackType.HardCurrency, crystalsTransform,
                shopViewDelegate.GetData(MenuButtonType.Crystals));
        }
        
        private void UpdateCash()
        {
            UpdateElements(ShopPackType.SoftCurrency, cashTransform,
                shopViewDelegate.GetData(MenuButtonType.Cash));
        }

        private void UpdateElements(ShopPackType type, RectTransform rect, List<ShopPackInfo> data)
        {
            // index walks the packs in order; a pack beyond the end of elements gets a new card,
            // otherwise the existing card at that index is reused.
            int index = 0;
            data.ForEach(pack =>
            {
                if (index >= elements.Count)
                {
                    if (type == ShopPackType.StarterPack)
                    {
                        var element = Instantiate(shopSalesElementPrefab, rect, false);
                        elements.Add(element);
                    }
                    else
                    {
                        var element = Instantiate(shopElementPrefab, rect, false);
                        elements.Add(element);
                    }
                }
                else
                {
                    // Detaching and then re-attaching moves the reused card under rect as its last
                    // child, so the cards follow the data order.
                    elements[index].transform.parent = null;
                    elements[index].transform.parent = rect;
                }

                var e = elements[index];
                // The component is chosen by pack type, which matches the prefab that was
                // instantiated for the same type above.
                if (type == ShopPackType.StarterPack)
                {
                    e.GetComponent<UIShopSalesElements>()
                        .Init(pack, shopViewDelegate.OnProductBuyClick);
                }
                else
                {
                    e.GetComponent<UIShopElement>()
                        .Init(pack, shopViewDelegate.OnProductBuyClick);
                }
                e.gameObject.SetActive(true);
                index++;
            });
        }
    }
}
