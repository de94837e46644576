// Stand-in for Unity's in-app purchasing (UnityEngine.Purchasing, .Security). No store is reached:
// initialization answers the listener on the next frame, and a purchase answers unpaid
// (OnPurchaseFailed). Only a test's own call (TestStorePays) makes the store pay; then
// ProcessPurchase is called and a non-consumable product keeps its receipt.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { }

    public enum PurchaseFailureReason { PaymentDeclined }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get { return UnityPurchasing.Receipts.Contains(definition.id); } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> All = new List<Product>();

        public Product WithID(string id) { return All.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Receipts the store keeps, by product id.</summary>
        internal static readonly HashSet<string> Receipts = new HashSet<string>();

        /// <summary>For tests only: the store pays for the purchases that follow.</summary>
        public static bool TestStorePays { get; set; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener);
            controller.products.All.AddRange(builder.Products.Select(d => new Product { definition = d, availableToPurchase = true }));
            // Initialization here always succeeds after one frame: OnInitializeFailed is never
            // called. The controller also serves as the extension provider.
            EngineLoop.Later(() => listener.OnInitialized(controller, controller));
        }

        public static void ClearTransactionLog()
        {
            Receipts.Clear();
        }

        private class StoreController : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener) { this.listener = listener; }

            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                EngineLoop.Later(() =>
                {
                    if (!TestStorePays)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    if (product.definition.type == ProductType.NonConsumable)
                    {
                        Receipts.Add(product.definition.id);
                    }
                    // The result of ProcessPurchase is ignored here. Unity IAP keeps a purchase
                    // pending unless Complete comes back.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                });
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
}
