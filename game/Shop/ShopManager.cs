using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Newtonsoft.Json;
using Server;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Shop
{
    /// <summary>
    /// In-app purchases through Unity IAP. Init asks the store for the shop packs' products;
    /// BuyProduct starts a purchase, and a bought product is checked by the server
    /// (CheckGooglePurchase), which grants the pack and reloads the profile before the callback
    /// gets true. A purchase the store refuses, or the server does not accept, calls back false.
    /// </summary>
    public class ShopManager : Singleton<ShopManager>, IStoreListener
    {
        /// <summary>
        /// Google Play's static test product, bought by BuyTestProduct.
        /// </summary>
        private const string TEST_PRODUCT_ID = "android.test.purchased";

        /// <summary>
        /// The key the server checks Google Play signatures with.
        /// </summary>
        private const string GOOGLE_PLAY_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        private const string BILLING = "google_play";

        private IStoreController storeController;

        /// <summary>
        /// The product ids of the last Initialize, done or still running.
        /// </summary>
        private HashSet<string> requestedProducts;

        private bool isInitializing;

        /// <summary>
        /// The purchase in progress: its pack and callback. One purchase at a time.
        /// </summary>
        private ShopPackInfo purchasePack;

        private Action<bool> purchaseCallback;

        private bool IsInited
        {
            get { return storeController != null; }
        }

        /// <summary>
        /// Connects to the store with every shop pack's product. Called again when the packs
        /// change; the store is asked again only when the set of products changed.
        /// </summary>
        public void Init()
        {
            var products = new Dictionary<string, ProductType>();
            if (StaticData.Data != null && StaticData.Data.ShopPacks != null)
            {
                foreach (ShopPackInfo pack in StaticData.Data.ShopPacks)
                {
                    if (pack != null && !string.IsNullOrEmpty(pack.GooglePlayId) && !products.ContainsKey(pack.GooglePlayId))
                    {
                        products.Add(pack.GooglePlayId, pack.ShopProductType);
                    }
                }
            }
            products[TEST_PRODUCT_ID] = ProductType.Consumable;

            if (requestedProducts != null && requestedProducts.SetEquals(products.Keys) && (IsInited || isInitializing))
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var product in products)
            {
                builder.AddProduct(product.Key, product.Value);
            }

            requestedProducts = new HashSet<string>(products.Keys);
            isInitializing = true;
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Forgets the store connection and any purchase in progress (whose callback gets false);
        /// the next Init connects again.
        /// </summary>
        public void Reset()
        {
            storeController = null;
            requestedProducts = null;
            isInitializing = false;
            FinishPurchase(false);
        }

        /// <summary>
        /// The store's product with this id (price and currency in the player's locale), or null
        /// while the store is not connected or has no such product.
        /// </summary>
        public Product GetProduct(string productId)
        {
            if (storeController == null || string.IsNullOrEmpty(productId))
            {
                return null;
            }

            return storeController.products.WithID(productId);
        }

        /// <summary>
        /// Buys the pack's product. `callback` (may be null) gets true once the server accepted the
        /// purchase and the profile reloaded, false when it did not happen.
        /// </summary>
        public void BuyProduct(ShopPackInfo info, Action<bool> callback)
        {
            if (info == null)
            {
                Debug.LogError("ShopManager: no shop pack to buy");
                callback?.Invoke(false);
                return;
            }

            Buy(info.GooglePlayId, info, callback);
        }

        /// <summary>
        /// Buys Google Play's test product, to check the purchase flow.
        /// </summary>
        public void BuyTestProduct()
        {
            Buy(TEST_PRODUCT_ID, null, null);
        }

        private void Buy(string productId, ShopPackInfo info, Action<bool> callback)
        {
            if (purchaseCallback != null || purchasePack != null)
            {
                Debug.LogError("ShopManager: another purchase is in progress");
                callback?.Invoke(false);
                return;
            }

            Product product = GetProduct(productId);
            if (product == null || !product.availableToPurchase)
            {
                Debug.LogErrorFormat("ShopManager: product {0} can't be bought (store connected: {1})", productId, IsInited);
                callback?.Invoke(false);
                return;
            }

            purchasePack = info;
            purchaseCallback = callback ?? (result => { });

            Singleton<NewServerManager>.Instance.SendEvent(new AnalyticPayStartData
            {
                shop_item_id = productId,
                amount = GetAmount(product),
                billing = BILLING,
                currency_code = GetCurrencyCode(product),
            });

            storeController.InitiatePurchase(product);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            isInitializing = false;
            storeController = controller;
            Debug.Log("ShopManager: store connected");
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            isInitializing = false;
            storeController = null;
            requestedProducts = null;
            Debug.LogErrorFormat("ShopManager: store connection failed: {0}", error);
        }

        /// <summary>
        /// A paid product: its receipt goes to the server, and the store transaction stays pending
        /// until the server has answered.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            ShopPackInfo pack = purchasePack;
            if (pack == null || pack.GooglePlayId != product.definition.id)
            {
                pack = StaticData.Data != null && StaticData.Data.ShopPacks != null
                    ? StaticData.Data.ShopPacks.FirstOrDefault(x => x != null && x.GooglePlayId == product.definition.id)
                    : null;
            }

            Receipt receipt = null;
            Payload payload = null;
            PayloadJSON payloadData = null;
            try
            {
                receipt = JsonConvert.DeserializeObject<Receipt>(product.receipt);
                payload = JsonConvert.DeserializeObject<Payload>(receipt.Payload);
                payloadData = JsonConvert.DeserializeObject<PayloadJSON>(payload.json);
            }
            catch (Exception exception)
            {
                Debug.LogErrorFormat("ShopManager: can't read the receipt of {0}: {1}", product.definition.id, exception.Message);
            }

            if (receipt == null || payload == null || payloadData == null || receipt.Store != GooglePlay.Name)
            {
                SendPayComplete(product, pack, false);
                FinishPurchase(false);
                return PurchaseProcessingResult.Complete;
            }

            Singleton<NewServerManager>.Instance.CheckGooglePurchase(payloadData.packageName, GOOGLE_PLAY_PUBLIC_KEY, payload.json, payload.signature, (success, isTest) =>
            {
                if (storeController != null)
                {
                    storeController.ConfirmPendingPurchase(product);
                }

                // A bought starter pack (the sales tab) is offered once.
                if (success && pack != null && pack.Type == ShopPackType.StarterPack)
                {
                    PlayerPrefs.SetString(pack.GooglePlayId, "true");
                    PlayerPrefs.Save();
                }

                SendPayComplete(product, pack, success);
                FinishPurchase(success);
            });

            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.LogFormat("ShopManager: purchase of {0} failed: {1}", product != null ? product.definition.id : "?", failureReason);
            if (product != null)
            {
                SendPayComplete(product, purchasePack, false);
            }
            FinishPurchase(false);
        }

        private void FinishPurchase(bool success)
        {
            Action<bool> callback = purchaseCallback;
            purchaseCallback = null;
            purchasePack = null;
            callback?.Invoke(success);
        }

        private void SendPayComplete(Product product, ShopPackInfo pack, bool success)
        {
            Singleton<NewServerManager>.Instance.SendEvent(new AnalyticPayCompleteData
            {
                shop_item_id = product.definition.id,
                amount = GetAmount(product),
                billing = BILLING,
                transaction_id = product.transactionID,
                receipt = product.receipt,
                currency_code = GetCurrencyCode(product),
                success = success,
                saleId = pack != null && pack.Type == ShopPackType.StarterPack ? pack.Id.ToString() : string.Empty,
            });
        }

        private static float GetAmount(Product product)
        {
            return product.metadata != null ? (float)product.metadata.localizedPrice : 0f;
        }

        private static string GetCurrencyCode(Product product)
        {
            return product.metadata != null ? product.metadata.isoCurrencyCode : string.Empty;
        }
    }
}
