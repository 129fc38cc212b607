// Stand-in for Unity IAP (UnityEngine.Purchasing, codeless IAPButton, MiniJson). The store initialises at once with
// the configured products (plain prices) and answers every purchase unpaid: an IAPButton's purchase ends in its
// onPurchaseFailed (PaymentDeclined) on the next frame. It never calls ProcessPurchase nor onPurchaseComplete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IExtensionProvider { }
    public interface IStoreController { ProductCollection products { get; } }
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString = "$0.99", localizedTitle, isoCurrencyCode = "USD";
        public decimal localizedPrice = 0.99m;
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool hasReceipt => false;
        public string receipt => null;
        public string transactionID => null;
        public Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata { localizedTitle = definition.id };
        }
    }

    public class ProductCollection
    {
        readonly List<Product> all;
        public ProductCollection(IEnumerable<Product> products) { all = products.ToList(); }
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider
        {
            public ProductCollection products { get; set; }
        }

        static Store store;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            store = new Store { products = new ProductCollection(builder.products.Select(d => new Product(d))) };
            Debug.Log("[IAP] store initialised with " + builder.products.Count + " products");
            listener.OnInitialized(store, store);
        }

        internal static Product Find(string id)
        {
            return store?.products.WithID(id) ?? new Product(new ProductDefinition(id, ProductType.Consumable));
        }
    }

    // Codeless IAP button: hooks its Button's onClick to PurchaseProduct in Start, as Unity's does.
    public class IAPButton : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Start()
        {
            var button = GetComponent<UI.Button>();
            if (button != null) button.onClick.AddListener(PurchaseProduct);
        }

        public void PurchaseProduct()
        {
            Debug.Log("[IAP] purchase of " + productId + " answered unpaid");
            StartCoroutine(Decline(UnityPurchasing.Find(productId)));
        }

        IEnumerator Decline(Product product)
        {
            yield return null;
            onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
        }
    }

    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            try { return Convert(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })); }
            catch (Exception) { return null; }
        }

        static object Convert(JToken t)
        {
            if (t is JObject o) return o.Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
            if (t is JArray a) return a.Select(Convert).ToList();
            return ((JValue)t).Value;
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // Only imported (GameShopScreen); a type keeps the namespace visible to other assemblies.
    public class IAPSecurityException : Exception { }
}
