/*
 * Fills one shop pack tile from a ShopPackInfo and reacts to taps on it. Init stores the pack and
 * callback, writes the currency amount and price, switches on one of three layout roots (base,
 * discount, multiple) by promo type, and picks a value sprite. It then calls PrepareShopItems to
 * lay out item icons and rewires the button. The price text comes from the store product that
 * ShopManager returns for GooglePlayId, or from info.Price when there is none. Item views are
 * pooled in a list, so Init can run again on the same element to show another pack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using Shop;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// The serialized fields are assigned in the Unity inspector and grouped by the layout they
    /// belong to.
    /// </summary>
    public class UIShopElement : UIBaseShopElement
    {
        [SerializeField]
        Button button;
        [SerializeField]
        UIShopItem shopItemPrefab;   
        [SerializeField]
        Text priceValue;
        [SerializeField]
        Text value;
        /// <summary>
        /// Candidate images for a pack; Init picks the entry of the pack's type with the highest
        /// Profit that is still strictly below a threshold taken from the pack.
        /// </summary>
        [SerializeField]
        List<UIShopPackValueSprite> valueSprites;

        [Header("Base")]
        [SerializeField]
        RectTransform baseMainTransform;
        [SerializeField]
        RectTransform baseItemsTransform;  
        [SerializeField]
        Image baseImage;

        [Header("Discount")]
        [SerializeField]
        RectTransform discountMainTransform;
        [SerializeField]
        RectTransform discountItemsTransform;
        [SerializeField]
        Image discountImage;
        [SerializeField]
        Text discountPercentageValue;
        [SerializeField]
        Text discountOldPriceValue;

        [Header("Multiple")]
        [SerializeField]
        RectTransform multipleMainTransform;
        [SerializeField]
        RectTransform multipleItemsTransform;
        [SerializeField]
        Image multipleImage;
        [SerializeField]
        Text multipleOldValue;

        /// <summary>
        /// Pool of item views that only grows; entries beyond what the current pack needs stay
        /// hidden.
        /// </summary>
        List<UIShopItem> items = new List<UIShopItem>();

        ShopPackInfo info;
        /// <summary>
        /// Kept so OnButtonClick can hand the pack back to the owner; it may be null.
        /// </summary>
        Action<ShopPackInfo> callback;

        public void Init(ShopPackInfo info, Action<ShopPackInfo> callback)
        {
            this.info = info;
            this.callback = callback;

            // A null product means no store data is available, and each promo branch then falls
            // back to info.Price.
            var product = Singleton<ShopManager>.Instance.GetProduct(info.GooglePlayId);
            // Only the two currency types set the amount text; other types, or a pack without a
            // matching item, leave whatever text an earlier Init left.
            switch (info.Type)
            {
                case ShopPackType.HardCurrency:
                    {
                        var hardCurrencyItem = info.Items.FirstOrDefault(x => x.Type == ItemType.HardCurrency);
                        if (hardCurrencyItem != null)
                        {
                            value.text = string.Format(Locale.Get("shop_crystals_value"), hardCurrencyItem.Count);
                        }
                    }
                    break;
                case ShopPackType.SoftCurrency:
                    {
                        var softCurrencyItem = info.Items.FirstOrDefault(x => x.Type == ItemType.SoftCurrency);
                        if (softCurrencyItem != null)
                        {
                            value.text = string.Format(Locale.Get("shop_coins_value"), softCurrencyItem.Count);
                        }
                    }
                    break;
            }

            // Each case activates its own root and hides the other two; a promo type outside these
            // cases changes none of them.
            switch (info.PromoType)
            {
                case ShopPackPromoType.None:
                    baseMainTransform.gameObject.SetActive(true);
                    discountMainTransform.gameObject.SetActive(false);
                    multipleMainTransform.gameObject.SetActive(false);

                    if (product != null)
                    {
                        priceValue.text = product.metadata.localizedPrice + " " + product.metadata.isoCurrencyCode;
                    }
                    else
                    {
                        priceValue.text = info.Price;
                    }
                    // Sprites of the pack's type with Profit 0, 50 and 100 and a pack Profit of 80
                    // are ordered 100, 50, 0, so 50 is chosen; with no match the sprite is set to
                    // null.
                    baseImage.sprite = valueSprites.OrderByDescending(x => x.Profit).FirstOrDefault(x => x.Type == info.Type && x.Profit < info.Profit)?.Sprite;
                    break;
                case ShopPackPromoType.Discount:
                    baseMainTransform.gameObject.SetActive(false);
                    discountMainTransform.gameObject.SetActive(true);
                    multipleMainTransform.gameObject.SetActive(false);

                    if (product != null)
                    {
                        priceValue.text = product.metadata.localizedPrice + " " + product.metadata.isoCurrencyCode;
                        // The old price is the store price doubled, so 1.99 shows 3.98 with the
                        // same currency code.
                        discountOldPriceValue.text = product.metadata.localizedPrice * 2 + " " + product.metadata.isoCurrencyCode;
                    }
                    else
                    {
                        // Without a store product, info.Price is parsed as a number, its dollar
                        // sign dropped, so it can be doubled, and the result is shown without a
                        // currency code. "$1.99" gives 1.99 and an old price of 3.98.
                        var price = Convert.ToSingle(info.Price.Replace("$", ""));
                        priceValue.text = price.ToString();
                        discountOldPriceValue.text = (price * 2).ToString();
                    }
                    // The threshold here is twice the pack's Profit, so a pack Profit of 80
                    // compares against 160 and, with the sprites above, picks the one with Profit
                    // 100.
                    discountImage.sprite = valueSprites.OrderByDescending(x => x.Profit).FirstOrDefault(x => x.Type == info.Type && x.Profit < info.Profit * 2)?.Sprite;
                    break;
                case ShopPackPromoType.Multiple:
                    baseMainTransform.gameObject.SetActive(false);
                    discountMainTransform.gameObject.SetActive(false);
                    multipleMainTransform.gameObject.SetActive(true);

                    // The old value is half the pack's currency count, so a pack of 1000 crystals
                    // shows 500 as the struck amount.
                    switch (info.Type)
                    {
                        case ShopPackType.HardCurrency:
                            {
                                var hardCurrencyItem = info.Items.FirstOrDefault(x => x.Type == ItemType.HardCurrency);
                                if (hardCurrencyItem != null)
                                {
                                    multipleOldValue.text = string.Format(Locale.Get("shop_crystals_value"), hardCurrencyItem.Count / 2);
                                }
                            }
                            break;
                        case ShopPackType.SoftCurrency:
                            {
                                var softCurrencyItem = info.Items.FirstOrDefault(x => x.Type == ItemType.SoftCurrency);
                                if (softCurrencyItem != null)
                                {
                                    multipleOldValue.text = string.Format(Locale.Get("shop_coins_value"), softCurrencyItem.Count / 2);
                                }
                            }
                            break;
                    }

                    if (product != null)
                    { 
                        priceValue.text = product.metadata.localizedPrice + " " + product.metadata.isoCurrencyCode;
                    }
                    else
                    {
                        priceValue.text = info.Price;
                    }
                    multipleImage.sprite = valueSprites.OrderByDescending(x => x.Profit).FirstOrDefault(x => x.Type == info.Type && x.Profit < info.Profit)?.Sprite;
                    break;
            }

            // Must run after info is assigned, because it reads the promo type, girl id and items
            // from it.
            PrepareShopItems();

            // Clearing listeners first keeps repeated Init calls from stacking handlers, which
            // would invoke the callback several times per tap.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnButtonClick);
        }

        void PrepareShopItems()
        {
            // Hides every pooled view first, so views left over from a larger earlier pack do not
            // show.
            items.ForEach(item => item.gameObject.SetActive(false));

            var index = 0;

            // The element's own RectTransform is the parent only when the promo type matches none
            // of the cases below.
            var shopItemsTransform = GetComponent<RectTransform>();
            switch (info.PromoType)
            {
                case ShopPackPromoType.None:
                    shopItemsTransform = baseItemsTransform;
                    break;
                case ShopPackPromoType.Discount:
                    shopItemsTransform = discountItemsTransform;
                    break;
                case ShopPackPromoType.Multiple:
                    shopItemsTransform = multipleItemsTransform;
                    break;
            }

            // A girl found in static data takes the first slot with a count of 1, ahead of the
            // pack's items.
            if (info.GirlId != null)
            {
                var girlData = StaticData.Data.Girls.FirstOrDefault(x => x.Id == info.GirlId);
                if(girlData != null)
                {
                    // The index grows by one per shown slot, so a new view is instantiated only
                    // when it reaches the pool size and existing views are reused otherwise.
                    if (index >= items.Count)
                    {
                        var shopItem = Instantiate(shopItemPrefab, shopItemsTransform, false);
                        items.Add(shopItem.GetComponent<UIShopItem>());
                    }
                    items[index].Init(girlData.IconResourceId, 1);
                    items[index].gameObject.SetActive(true);

                    index++;
                }
            }

            // Currency items are skipped because their amount is already shown in the value text.
            foreach (var item in info.Items.Where(x => x.Type != ItemType.HardCurrency && x.Type != ItemType.SoftCurrency))
            {
                if (index >= items.Count)
                {
                    var shopItem = Instantiate(shopItemPrefab, shopItemsTransform, false);
                    items.Add(shopItem.GetComponent<UIShopItem>());
                }
                items[index].Init(item.IconResourceId, item.Count);
                items[index].gameObject.SetActive(true);

                index++;
            }
        }

        /// <summary>
        /// Invokes the stored callback with the pack, then calls D2D with an event name chosen by
        /// pack type.
        /// </summary>
        void OnButtonClick()
        {
            if (callback != null)
            {
                callback.Invoke(info);
            }
            
            switch (info.Type)
            {
                // Pack types other than the three below send no event.
                default:
                    break;

                case Data.ShopPackType.StarterPack:
                    D2D.CreateCustom().Add("from", "shop").Add("name", info.GooglePlayId).Send("tapSaleOffer");
                    break;

                case Data.ShopPackType.HardCurrency:
                    D2D.CreateCustom().Add("from", "shop").Add("name", info.GooglePlayId).Send("tapCrystal");
                    break;

                case Data.ShopPackType.SoftCurrency:
                    D2D.CreateCustom().Add("from", "shop").Add("name", info.GooglePlayId).Send("tapMoney");
                    break;
            }
        }
    }
}
