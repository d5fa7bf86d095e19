// Stand-in for Unity IAP (UnityEngine.Purchasing), the store billing SDK. The store knows the
// products it was configured with and answers on the frame loop. It answers unpaid: a purchase
// that is asked for stays pending and never succeeds by itself; only StoreStandIn.Pay (a test's
// own call) pays for it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable,
    }

    public enum PurchaseFailureReason
    {
        ExistingPurchasePending,
        ProductUnavailable,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public partial class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    /// <summary>A product of the store; it has a receipt once it is paid for.</summary>
    public partial class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public partial class ProductCollection
    {
        readonly List<Product> products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            this.products = products.ToList();
        }

        public Product WithID(string id) => products.FirstOrDefault(p => p.definition.id == id);
    }

    public partial class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public interface IPurchasingModule
    {
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public partial class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => instance;
    }

    /// <summary>The products the store is set up with.</summary>
    public partial class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.id != id)) products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static partial class UnityPurchasing
    {
        /// <summary>Sets the store up with the builder's products; the listener hears on a later frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = StoreStandIn.Open(listener, builder.products);
            Engine.Post(() =>
            {
                if (StoreStandIn.current != store) return;
                if (builder.products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>
    /// The store behind the SDK. A purchase asked for is pending until paid; nothing pays by
    /// itself. A test pays with <see cref="Pay"/>.
    /// </summary>
    public sealed partial class StoreStandIn : IStoreController, IExtensionProvider
    {
        internal static StoreStandIn current;
        readonly IStoreListener listener;
        readonly List<Product> pending = new List<Product>();
        int transactions;

        StoreStandIn(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d)));
        }

        internal static StoreStandIn Open(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            current = new StoreStandIn(listener, definitions);
            return current;
        }

        /// <summary>Forgets the store, its purchases and its listener.</summary>
        public static void Reset() => current = null;

        /// <summary>The ids of the products asked for and not paid.</summary>
        public static string[] Pending => current == null ? new string[0] : current.pending.Select(p => p.definition.id).ToArray();

        /// <summary>
        /// Pays for the pending purchase of the product, as the player would in the store's own
        /// window: it gets a receipt and the listener processes it on the frame loop. False when
        /// no purchase of it is pending.
        /// </summary>
        public static bool Pay(string productId)
        {
            var store = current;
            var product = store?.pending.FirstOrDefault(p => p.definition.id == productId);
            if (product == null) return false;
            store.pending.Remove(product);
            store.transactions++;
            product.transactionID = "StandIn." + store.transactions;
            product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
            Engine.Post(() =>
            {
                if (current == store) store.listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
            return true;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

        /// <summary>Opens the purchase; it stays pending until paid.</summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Engine.Post(() => listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (pending.Contains(product))
            {
                Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            pending.Add(product);
        }
    }
}
