// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers every purchase unpaid unless a test approves it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled }

    public enum InitializationFailureReason { }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public static class MacAppStore { public const string Name = "MacAppStore"; }

    /// <summary>
    /// Store-specific product ids: pairs of store name and id.
    /// </summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores) ids.Add(new KeyValuePair<string, string>(store, id));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Every product reports the same 0.99 USD here; Unity IAP fills metadata with the
        /// localized price and currency the store returns.
        /// </summary>
        public decimal localizedPrice { get; } = 0.99m;
        public string isoCurrencyCode { get; } = "USD";
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> products = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (var definition in definitions) products.Add(new Product(definition));
        }

        public Product WithID(string id) { return products.Find(p => p.definition.id == id); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(params IPurchasingModule[] modules) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The store-specific ids are dropped, whereas Unity IAP uses them to map the product to
        /// each store's own id.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.Products);
            // OnInitialized runs before Initialize returns; Unity IAP initializes asynchronously
            // and reports OnInitialized or OnInitializeFailed later.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store, controller and extensions in one. Only tests call ApproveNextPurchase.
    /// </summary>
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static bool approveNext;
        private static int orders;
        // Product id to its transaction id and receipt, for purchases approved in this run.
        private static readonly Dictionary<string, KeyValuePair<string, string>> approved =
            new Dictionary<string, KeyValuePair<string, string>>();

        private readonly IStoreListener listener;

        static StandInStore()
        {
            StandIn.Driver.ResetHooks += () =>
            {
                approveNext = false;
                orders = 0;
                approved.Clear();
            };
        }

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions);
        }

        public static void ApproveNextPurchase() { approveNext = true; }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            // Without a prior approval each purchase fails as UserCancelled and no store UI
            // appears; in Unity IAP the outcome comes from the platform store.
            if (!approveNext)
            {
                StandIn.Driver.Output("Store: purchase of " + product.definition.id + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }

            approveNext = false;
            orders++;
            string transactionId = "GPA.0000-0000-0000-" + orders.ToString("D5", CultureInfo.InvariantCulture);
            string order = new JObject
            {
                ["orderId"] = transactionId,
                ["productId"] = product.definition.id,
                ["purchaseState"] = 0,
                ["purchaseToken"] = "standin-token-" + orders
            }.ToString(Formatting.None);
            string payload = new JObject { ["json"] = order, ["signature"] = "standin-signature-" + orders }.ToString(Formatting.None);
            // The receipt always names GooglePlay whatever the platform, while Unity IAP's receipt
            // names the store that made the sale.
            string receipt = new JObject
            {
                ["Store"] = GooglePlay.Name,
                ["TransactionID"] = transactionId,
                ["Payload"] = payload
            }.ToString(Formatting.None);

            approved[product.definition.id] = new KeyValuePair<string, string>(transactionId, receipt);
            StandIn.Driver.Output("Store: purchase of " + product.definition.id + " approved, " + transactionId);
            Deliver(product);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Replays ProcessPurchase for each purchase approved in this run and reports true;
            // Unity IAP's Apple restore asks the App Store instead.
            foreach (var id in new List<string>(approved.Keys))
            {
                var product = products.WithID(id);
                if (product != null) Deliver(product);
            }
            callback?.Invoke(true);
        }

        private void Deliver(Product product)
        {
            var purchase = approved[product.definition.id];
            product.transactionID = purchase.Key;
            product.receipt = purchase.Value;
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
