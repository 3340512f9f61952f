/*
 * Fills one sales pack card from a ShopPackInfo and reports clicks on it. Init shows only the
 * stock badge whose type matches the pack, makes sure a promo layout exists, shows only the promo
 * whose key equals the pack's ShopImage, and spawns item tiles for the non-currency items under
 * that promo's container. The same ShopImage key also picks the localized title and the main
 * sprite. The price comes from the pack and is replaced by the store product's localized price
 * when ShopManager finds one. The button passes the stored pack to the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Shop;
using UnityEngine;
using UnityEngine.UI;
using Locale = Data.Localization.Locale;

namespace UI
{
    /// <summary>
    /// Inspector pairing of a stock type with the badge object to show and the text that receives
    /// the discount figure.
    /// </summary>
    [Serializable]
    public class UISalesStokesInfo
    {
        public StockType Type;
        public RectTransform Transform;
        public Text Text;
    }
    
    /// <summary>
    /// Inspector pairing of an image key with a promo layout and the container that item tiles are
    /// spawned under.
    /// </summary>
    [Serializable]
    public class UISalesPromoInfo
    {
        public string PromoImageKey;
        public RectTransform Transform;
        public RectTransform ItemsTransform;
    }
    
    public class UIShopSalesElements : UIBaseShopElement
    {
        [SerializeField]
        private Button mainButton;
        [SerializeField]
        private Image mainImage;
        [SerializeField]
        private Text mainTitle;
        [SerializeField]
        private Text priceValue;
        [SerializeField]
        private List<UISalesStokesInfo> salesStocks;
        [SerializeField]
        private List<UISalesPromoInfo> salesPromos;
        [SerializeField]
        private UISaleShopItem itemPrefab;

        /// <summary>
        /// Kept from the latest Init so the click handler can pass it back.
        /// </summary>
        private ShopPackInfo shopPackInfo;
        private Action<ShopPackInfo> callback;

        public void Init(
            ShopPackInfo shopPackInfo,
            Action<ShopPackInfo> callback)
        {
            this.callback = callback;

            this.shopPackInfo = shopPackInfo;
            // Every badge is hidden first so a reused card drops the badge of its previous pack;
            // at most the first matching entry is shown again.
            if (salesStocks != null)
            {
                foreach (var salesStok in salesStocks)
                {
                    salesStok.Transform.gameObject.SetActive(false);
                }
                
                var matchingStock = salesStocks.FirstOrDefault(x => x.Type == shopPackInfo.StockType);
                if (matchingStock != null)
                {
                    matchingStock.Transform.gameObject.SetActive(true);
                    if (matchingStock.Type == StockType.Discount50)
                    {
                        // Only the Discount50 badge gets text, built from the pack's Discount, so
                        // a Discount of 0.5 shows as 50%.
                        matchingStock.Text.text = String.Format((shopPackInfo.Discount * 100).ToString() + "%");
                    }
                }
            }
            
            // Runs before the promo lookups, so a card whose promo list is empty already holds the
            // generated layout when the lookups below match on the same key.
            BuildPromoLayout(shopPackInfo.ShopImage);
            if (salesPromos != null)
            {
                foreach (var salesPromo in salesPromos)
                {
                    salesPromo.Transform.gameObject.SetActive(false);
                }
                
                var matchingPromo = salesPromos.FirstOrDefault(x => x.PromoImageKey == this.shopPackInfo.ShopImage);
                if (matchingPromo != null)
                {
                    matchingPromo.Transform.gameObject.SetActive(true);
                }
            }

            if (shopPackInfo.Items != null)
            {
                foreach (var item in shopPackInfo.Items)
                {
                    // Hard and soft currency entries get no tile; only the other item types appear
                    // in the promo.
                    if(item.Type==ItemType.HardCurrency || item.Type==ItemType.SoftCurrency)
                        continue;
                    var matchingPromo = salesPromos.FirstOrDefault(x => x.PromoImageKey == this.shopPackInfo.ShopImage);
                    if (matchingPromo != null && matchingPromo.ItemsTransform!=null)
                    {
                        // Each tile goes under the matching promo's container and keeps its local
                        // layout values, because worldPositionStays is false.
                        var shopItem = Instantiate(itemPrefab, matchingPromo.ItemsTransform, false);
                        shopItem.Init(item.IconResourceId, item.Count);    
                    }
                    
                }
            }
            
            // The title key is the image key with _title appended, so an image key of starter
            // reads starter_title.
            mainTitle.text = Locale.Get(shopPackInfo.ShopImage + "_title");
            mainImage.sprite = (Sprite) ResourceManager.Instance.GetResource<BaseResourceData>(shopPackInfo.ShopImage).GetResource();
            
            // The pack's own Price text stays as the fallback when the store lookup by
            // GooglePlayId returns null; otherwise the product's price shows, for example as 4.99
            // USD.
            priceValue.text = shopPackInfo.Price;
            var product = ShopManager.Instance.GetProduct(shopPackInfo.GooglePlayId);
            if (product != null)
            {
                priceValue.text = product.metadata.localizedPrice + " " + product.metadata.isoCurrencyCode;
            }

            // Clearing first keeps repeated Init calls from stacking click handlers on the same
            // button.
            mainButton.onClick.RemoveAllListeners();
            mainButton.onClick.AddListener(OnButtonClick);
        }

        /// <summary>
        /// No prefab is drawn here: a card without promo layouts gets one for its pack's image,
        /// with a container for the item tiles.
        /// </summary>
        private void BuildPromoLayout(string promoImageKey)
        {
            // Returns at once when any promo is already set up, so only an empty list gets the
            // generated layout; the new entry uses the given key, so the lookups in Init find it.
            if (salesPromos.Count > 0)
                return;
            RectTransform layout = new GameObject(promoImageKey).AddComponent<RectTransform>();
            layout.SetParent(transform, false);
            RectTransform items = new GameObject("items").AddComponent<RectTransform>();
            items.SetParent(layout, false);
            salesPromos.Add(new UISalesPromoInfo { PromoImageKey = promoImageKey, Transform = layout, ItemsTransform = items });
        }

        /// <summary>
        /// Does nothing when Init was given a null callback.
        /// </summary>
        private void OnButtonClick()
        {
            if (callback != null)
            {
                callback.Invoke(shopPackInfo);
            }
        }
    }
}
