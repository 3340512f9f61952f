// Stand-in for Unity IAP's purchasing flow (UnityEngine.Purchasing): UnityPurchasing.Initialize, the
// store listener and controller, purchase events and the store extensions. The store here takes no
// money: it lists the products it was configured with and answers every purchase unpaid
// (OnPurchaseFailed with UserCancelled) on the next frame. Only a test may arm a paid purchase,
// through TestStore.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SdkStandIns;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        /// <summary>The app has granted the purchase; the store may finish the transaction.</summary>
        Complete,
        /// <summary>The app grants it later and calls ConfirmPendingPurchase.</summary>
        Pending
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId);
        void InitiatePurchase(string productId, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        /// <summary>Asks the store to replay owned purchases; the stand-in store has none to replay.</summary>
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Connects to the store: on the next frame the listener gets OnInitialized with a controller
        /// holding the builder's products, or OnInitializeFailed(NoProductsAvailable) if it lists none.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
                throw new ArgumentNullException(nameof(listener));
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));
            List<ProductDefinition> definitions = builder.Definitions;
            Later.NextFrame(() =>
            {
                if (definitions.Count == 0)
                {
                    Debug.Log("[IAP stand-in] initialize failed: no products");
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var controller = new StandInStoreController(listener, definitions);
                StandInStore.Controllers.Add(controller);
                Debug.Log("[IAP stand-in] initialized with " + definitions.Count + " products");
                listener.OnInitialized(controller, controller);
            });
        }
    }

    /// <summary>
    /// FOR TESTS ONLY. Lets a test's own call make the next purchase succeed; the game and the
    /// player never call it, so billing otherwise answers unpaid. Cleared by Engine.Reset.
    /// </summary>
    public static class TestStore
    {
        /// <summary>
        /// The next InitiatePurchase is paid: the product gets this receipt (Unity IAP's JSON with
        /// Store, TransactionID and Payload) and the listener's ProcessPurchase is called. Several
        /// calls arm several purchases, in order.
        /// </summary>
        public static void SucceedNextPurchase(string receipt)
        {
            StandInStore.ArmedReceipts.Enqueue(receipt ?? string.Empty);
        }

        /// <summary>How many armed successes are still waiting for a purchase.</summary>
        public static int ArmedPurchases
        {
            get { return StandInStore.ArmedReceipts.Count; }
        }
    }

    internal static class StandInStore
    {
        public static readonly Queue<string> ArmedReceipts = new Queue<string>();
        public static readonly List<StandInStoreController> Controllers = new List<StandInStoreController>();
        private static int transactionCounter;

        static StandInStore()
        {
            Engine.OnReset += () =>
            {
                ArmedReceipts.Clear();
                foreach (StandInStoreController controller in Controllers)
                    controller.Close();
                Controllers.Clear();
            };
        }

        public static string NextTransactionId()
        {
            transactionCounter++;
            return "stand-in-transaction-" + transactionCounter;
        }
    }

    internal sealed class StandInStoreController : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions, IAppleExtensions
    {
        private readonly IStoreListener listener;
        private readonly List<Product> pending = new List<Product>();
        private Product inProgress;
        private bool closed;

        public StandInStoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d,
                new ProductMetadata("$0.99", d.id, string.Empty, "USD", 0.99m))));
        }

        public ProductCollection products { get; private set; }

        public void Close()
        {
            closed = true;
        }

        public void InitiatePurchase(Product product)
        {
            InitiatePurchase(product, null);
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(productId, null);
        }

        public void InitiatePurchase(string productId, string payload)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                Debug.Log("[IAP stand-in] unknown product '" + productId + "'");
                Product unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), null) { availableToPurchase = false };
                Later.NextFrame(() => Fail(unknown, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            InitiatePurchase(product, payload);
        }

        public void InitiatePurchase(Product product, string payload)
        {
            if (product == null)
                throw new ArgumentNullException(nameof(product));
            Product known = products.WithID(product.definition.id);
            if (known == null || !known.availableToPurchase)
            {
                Later.NextFrame(() => Fail(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (inProgress != null || pending.Contains(known))
            {
                Later.NextFrame(() => Fail(known, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }

            inProgress = known;
            Debug.Log("[IAP stand-in] purchase of '" + known.definition.id + "' started");
            Later.NextFrame(() =>
            {
                inProgress = null;
                if (closed)
                    return;
                if (StandInStore.ArmedReceipts.Count == 0)
                {
                    // The store takes no money: the purchase ends unpaid.
                    Fail(known, PurchaseFailureReason.UserCancelled);
                    return;
                }

                string receipt = StandInStore.ArmedReceipts.Dequeue();
                known.receipt = receipt;
                known.transactionID = TransactionIdOf(receipt) ?? StandInStore.NextTransactionId();
                Debug.Log("[IAP stand-in] purchase of '" + known.definition.id + "' paid (test), transaction " + known.transactionID);
                PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(known));
                if (result == PurchaseProcessingResult.Pending)
                    pending.Add(known);
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product == null)
                throw new ArgumentNullException(nameof(product));
            pending.RemoveAll(p => p.definition.id == product.definition.id);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Nothing was ever paid for in this store, so there is nothing to restore.
            if (callback != null)
                Later.NextFrame(() => callback(true));
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
            // This store never defers a purchase.
        }

        private void Fail(Product product, PurchaseFailureReason reason)
        {
            if (closed)
                return;
            Debug.Log("[IAP stand-in] purchase of '" + product.definition.id + "' failed: " + reason);
            listener.OnPurchaseFailed(product, reason);
        }

        private static string TransactionIdOf(string receipt)
        {
            try
            {
                return JObject.Parse(receipt).Value<string>("TransactionID");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
