// Stand-in for Unity IAP's configuration (UnityEngine.Purchasing): the purchasing module, the
// builder that lists the products to ask the store for, and per-store product ids.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    /// <summary>Names of the stores, as Unity IAP writes them in receipts.</summary>
    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public enum AppStore
    {
        NotSpecified,
        GooglePlay,
        AppleAppStore,
        fake
    }

    /// <summary>The module that picks the platform's store; here it is the stand-in store.</summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance ??= new StandardPurchasingModule();
        }

        public static StandardPurchasingModule Instance(AppStore androidStore)
        {
            return Instance();
        }

        public AppStore appStore
        {
            get { return AppStore.GooglePlay; }
        }
    }

    /// <summary>Store-specific ids of one product: store name -> id.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                ids[store] = id;
        }

        internal string For(string store)
        {
            string id;
            return ids.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder(IPurchasingModule module)
        {
            this.module = module;
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(first);
        }

        public IPurchasingModule module { get; private set; }

        public HashSet<ProductDefinition> products
        {
            get { return new HashSet<ProductDefinition>(definitions); }
        }

        /// <summary>Adds a product; adding the same id again keeps the first one, as a set would.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("A product needs an id", nameof(id));
            if (definitions.Any(d => d.id == id))
                return this;
            string storeId = storeIDs == null ? id : storeIDs.For(GooglePlay.Name) ?? id;
            definitions.Add(new ProductDefinition(id, storeId, type));
            return this;
        }

        internal List<ProductDefinition> Definitions
        {
            get { return definitions.ToList(); }
        }
    }
}
