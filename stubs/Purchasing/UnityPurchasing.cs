// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing store with the configured products that charges no one; purchases fail (unpaid) unless a test sets FakeStore.PayNextPurchases.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>
    /// Unity IAP's IStoreController also has other members, such as ConfirmPendingPurchase, but
    /// this stub's interface has only these two.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
            isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        /// <summary>
        /// availableToPurchase is always true in this stub, but Unity IAP sets it from the store's
        /// answer.
        /// </summary>
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
    }

    public class ProductCollection
    {
        readonly Product[] items;
        internal ProductCollection(Product[] items) { this.items = items; }
        public Product[] all => items.ToArray();
        public Product WithID(string id) => items.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.id != id)) products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    // The test switch and the price the store quotes for every product.
    public static class FakeStore
    {
        // Only a test's own call may set this; while false every purchase fails unpaid.
        public static bool PayNextPurchases = false;
        public static decimal Price = 0.99m;
        public static string CurrencyCode = "USD";

        internal static void Reset()
        {
            PayNextPurchases = false;
            Price = 0.99m;
            CurrencyCode = "USD";
        }
    }

    public static class UnityPurchasing
    {
        // Answers the listener at once: OnInitialized with the builder's products, or a failure when it has none.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null || builder == null) throw new ArgumentNullException(listener == null ? nameof(listener) : nameof(builder));
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            string price = FakeStore.Price.ToString("0.00", CultureInfo.InvariantCulture);
            // The price string always starts with "$" whatever CurrencyCode holds, the title is
            // the product id and the description is the ProductType name. In Unity IAP these come
            // from the store's listing.
            var items = builder.products.Select(d => new Product(d,
                new ProductMetadata("$" + price, d.id, d.type.ToString(), FakeStore.CurrencyCode, FakeStore.Price))).ToArray();
            var store = new Store(listener, new ProductCollection(items));
            listener.OnInitialized(store, store);
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }
            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) != product)
                {
                    Debug.Log("Purchasing: unknown product " + product?.definition.id);
                    if (product != null) listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!FakeStore.PayNextPurchases)
                {
                    Debug.Log("Purchasing: " + product.definition.id + " was not paid for.");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
                Debug.Log("Purchasing: " + product.definition.id + " paid, transaction " + product.transactionID);
                // This stub discards the returned PurchaseProcessingResult, so Pending is treated
                // like Complete. Unity IAP keeps a pending transaction open until
                // ConfirmPendingPurchase is called.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T ext ? ext : default;

            // This store keeps no earlier transactions, so a restore reports failure.
            public void RestoreTransactions(Action<bool> callback) => callback?.Invoke(false);
        }
    }
}
