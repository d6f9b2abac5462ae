// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: no store is reached. It initialises
// with the products the game adds, each with a price, at the next frame (without a network it fails). Every purchase is answered unpaid
// (OnPurchaseFailed) and a restore restores nothing, unless a test's own call (SetPaidForTest) makes it pay.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition { public string id { get; internal set; } }
    public class ProductMetadata { public string localizedPriceString { get; internal set; } }
    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }
    public class ProductCollection { public Product[] all { get; internal set; } }
    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }
    public class ConfigurationBuilder
    {
        internal readonly List<string> m_Products = new List<string>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        /// <summary>
        /// The product type is dropped, so consumables, non-consumables and subscriptions are all
        /// handled alike here, while Unity IAP keeps each product's type.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type) { m_Products.Add(id); return this; }
    }

    public static class UnityPurchasing
    {
        static bool s_Pays;
        /// <summary>Only for a test's own call: from now on purchases and restores succeed.</summary>
        public static void SetPaidForTest(bool pays) { s_Pays = pays; }
        internal static void Reset() { s_Pays = false; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.m_Products.Select((id, i) => new Product
            {
                definition = new ProductDefinition { id = id },
                metadata = new ProductMetadata { localizedPriceString = "$" + (i + 0.99m) }
            }).ToArray());
            if (Application.internetReachability == NetworkReachability.NotReachable)
                Host.After(0, () => listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable));
            else
                Host.After(0, () => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_Listener;
            public ProductCollection products { get; }
            public Store(IStoreListener listener, Product[] all) { m_Listener = listener; products = new ProductCollection { all = all }; }
            public void InitiatePurchase(string productId)
            {
                var product = products.all.FirstOrDefault(p => p.definition.id == productId);
                Host.Record("purchase " + productId);
                Host.After(0.5f, () =>
                {
                    // ProcessPurchase's result is ignored, so a Pending purchase is never
                    // delivered again as Unity IAP would, and every failure reports UserCancelled
                    // where Unity IAP gives the store's own reason.
                    if (s_Pays && product != null) m_Listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    else m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                });
            }
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            public void RestoreTransactions(Action<bool> callback)
            {
                Host.Record("restore");
                var paid = s_Pays;
                Host.After(0.5f, () =>
                {
                    // Every product is restored, consumables included, whereas an App Store
                    // restore brings back only non-consumables and subscriptions.
                    if (paid) foreach (var p in products.all) m_Listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
                    callback(paid);
                });
            }
        }
    }
}
