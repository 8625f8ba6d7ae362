// Stand-in for Unity IAP (UnityEngine.Purchasing): the phone's store for in-app purchases.
// It lists the products the game gives it (ConfigurationBuilder.AddProduct) with the title and price that
// the store's own catalog holds (Purchasing/catalog.json, copied to the output; a product missing there is
// unavailable), answers initialization a frame later, and ANSWERS UNPAID: every InitiatePurchase fails with
// OnPurchaseFailed(product, PaymentDeclined), raised on the game's thread a frame later. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    /// <summary>The game's side: the store calls it back.</summary>
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IPurchasingModule { }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        internal ProductMetadata(string priceString, string title, string currencyCode, decimal price)
        {
            localizedPriceString = priceString; localizedTitle = title; isoCurrencyCode = currencyCode; localizedPrice = price;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>The last purchase's transaction and receipt: null, as no purchase is ever made here.</summary>
        public string transactionID { get; private set; }
        public string receipt { get; private set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata, bool available)
        {
            this.definition = definition; this.metadata = metadata; availableToPurchase = available;
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;
        internal ProductCollection(Product[] products) { this.products = products; }

        /// <summary>The products in the order the game added them.</summary>
        public Product[] all { get { return products; } }

        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    /// <summary>
    /// No purchase succeeds here, so ProcessPurchase is never called and purchasedProduct is never
    /// set; in Unity IAP it holds the product just bought.
    /// </summary>
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule instance;
        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null) instance = new StandardPurchasingModule();
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            if (first == null) throw new ArgumentNullException(nameof(first));
            return new ConfigurationBuilder();
        }

        /// <summary>Adds a product by its store id; an id added twice is kept once.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException("a product needs an id", nameof(id));
            if (!products.Any(p => p.id == id)) products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Starts the store: the listener hears OnInitialized or OnInitializeFailed a frame later.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            if (builder == null) throw new ArgumentNullException(nameof(builder));
            var definitions = builder.products.ToList();
            EngineHost.log("IAP: initializing with " + definitions.Count + " products: " + string.Join(", ", definitions.Select(d => d.id)));
            var store = new StandInStore(listener);
            EngineHost.post(() => store.initialize(definitions));
        }
    }

    /// <summary>The store's side: its catalog and the answers it gives.</summary>
    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static readonly string catalogFile = Path.Combine(AppContext.BaseDirectory, "Purchasing", "catalog.json");

        readonly IStoreListener listener;
        ProductCollection collection;
        Product purchasing;                                          // the purchase being answered

        public StandInStore(IStoreListener listener) { this.listener = listener; }

        public ProductCollection products { get { return collection; } }

        class CatalogFile
        {
            public string currency { get; set; }
            public List<CatalogProduct> products { get; set; }
        }
        class CatalogProduct
        {
            public string id { get; set; }
            public string title { get; set; }
            public decimal price { get; set; }
        }

        public void initialize(List<ProductDefinition> definitions)
        {
            CatalogFile catalog;
            try
            {
                catalog = JsonSerializer.Deserialize<CatalogFile>(File.ReadAllText(catalogFile));
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
            {
                EngineHost.log("IAP: the store is unavailable (cannot read its catalog " + catalogFile + ": " + e.Message + ")");
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            string currency = catalog?.currency ?? "JPY";
            var sold = (catalog?.products ?? new List<CatalogProduct>()).Where(p => p != null && p.id != null)
                .GroupBy(p => p.id).ToDictionary(g => g.Key, g => g.First());

            var list = new List<Product>();
            foreach (ProductDefinition d in definitions)
            {
                if (sold.TryGetValue(d.id, out CatalogProduct c))
                    list.Add(new Product(d, new ProductMetadata(priceString(c.price, currency), c.title ?? "", currency, c.price), true));
                else
                {
                    EngineHost.log("IAP: product " + d.id + " is not in the store's catalog: unavailable");
                    list.Add(new Product(d, new ProductMetadata("", "", "", 0m), false));
                }
            }
            collection = new ProductCollection(list.ToArray());

            if (!list.Any(p => p.availableToPurchase))
            {
                EngineHost.log("IAP: initialization failed: no products available");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            EngineHost.log("IAP: initialized: " + string.Join(", ", list.Where(p => p.availableToPurchase)
                .Select(p => p.definition.id + " " + p.metadata.localizedTitle + " " + p.metadata.localizedPriceString)));
            listener.OnInitialized(this, this);
        }

        /// <summary>
        /// The price text is built from the catalog here: 1200 in JPY gives ¥1,200 and 0.99 in USD
        /// gives USD 0.99; in Unity IAP it is the store's own localized text.
        /// </summary>
        static string priceString(decimal price, string currency)
        {
            string amount = price.ToString("#,0.##", CultureInfo.InvariantCulture);
            return currency == "JPY" ? "¥" + amount : currency + " " + amount;
        }

        public void InitiatePurchase(Product product) { InitiatePurchase(product, null); }

        public void InitiatePurchase(Product product, string payload)
        {
            if (product == null) throw new ArgumentNullException(nameof(product));
            string id = product.definition.id;
            if (collection == null || !collection.all.Contains(product) || !product.availableToPurchase)
            {
                EngineHost.log("IAP: purchase of " + id + " refused: product unavailable");
                EngineHost.post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (purchasing != null)
            {
                EngineHost.log("IAP: purchase of " + id + " refused: the purchase of " + purchasing.definition.id + " is in progress");
                EngineHost.post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }

            purchasing = product;
            EngineHost.log("IAP: purchase of " + id + " (" + product.metadata.localizedTitle + ", " + product.metadata.localizedPriceString + ") requested");
            EngineHost.post(() =>
            {
                purchasing = null;
                EngineHost.log("IAP: purchase of " + id + " failed: payment declined (the stand-in store is never paid)");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }

        /// <summary>
        /// Only logs: every purchase fails here, so none is ever pending; in Unity IAP this
        /// finishes the transaction of a purchase that ProcessPurchase left Pending.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
            if (product == null) throw new ArgumentNullException(nameof(product));
            EngineHost.log("IAP: ConfirmPendingPurchase(" + product.definition.id + "): no pending purchase");
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T extension) return extension;
            throw new ArgumentException("the stand-in store has no extension " + typeof(T).Name);
        }

        // Apple's extension, as Unity IAP gives it on every store: nothing is deferred or restorable here
        // (the products are consumables).
        public void RestoreTransactions(Action<bool> callback)
        {
            EngineHost.log("IAP: restore transactions: nothing to restore");
            if (callback != null) EngineHost.post(() => callback(true));
        }

        /// <summary>
        /// The callback is dropped and never called; on Apple devices Unity IAP calls it when a
        /// purchase is deferred, as with Ask to Buy.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
    }
}
