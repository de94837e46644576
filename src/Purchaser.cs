/*
 * Wraps Unity IAP purchasing. Initialize records the product table and logger and starts
 * UnityPurchasing unless a store controller already exists. The controller and extension provider
 * are static, so a store initialized through one instance is reused by later ones; OnInitialized
 * fills both and raises onInitializingPassed. BuyProduct starts a purchase only when the store is
 * initialized and the product is available, and the store answers through ProcessPurchase, which
 * forwards the id and type to the static productPurchasedSuccess event, or through
 * OnPurchaseFailed, which only logs. IsProductBought answers from the product's receipt.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class Purchaser : MonoBehaviour, IStoreListener, IPurchaser {
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    private ILogger logger;


	public bool isRemoveAdsBought = false;

    /// <summary>
    /// Older entry point that builds the product table from two arrays. It stops at a null array or
    /// at a null or empty entry, keeping whatever was added so far, and a repeated id makes
    /// Dictionary.Add throw. Unlike the dictionary overload, it sets Instance and does not clear
    /// the success event.
    /// </summary>
    [Obsolete]
    public void Initialize(ILogger _logger, string[] consumableOffers, string[] nonConsumableOffers) {
        Instance = this;
        logger = _logger;
        if (logger == null) { throw new ArgumentNullException(); }

        products = new Dictionary<string, ProductType>();

        if (consumableOffers == null || nonConsumableOffers == null) {
            logger.PushMessage("Error in Purchaser initializing: (consimableOffers == null || nonConsimableOffers == null) is true.", LoggerMessageType.Normal);
            return;
        }

        foreach(string offer in consumableOffers) {
            if(string.IsNullOrEmpty(offer)) {
                logger.PushMessage("Error in Purchaser initializing: one of consumable is null or empty", LoggerMessageType.Normal);
                return;
            }

            products.Add(offer, ProductType.Consumable);
        }

        foreach(string offer in nonConsumableOffers) {
            if(string.IsNullOrEmpty(offer)) {
                logger.PushMessage("Error in Purchaser initializing: one of non consumable is null or empty", LoggerMessageType.Normal);
                return;
            }

            products.Add(offer, ProductType.NonConsumable);
        }

        this.consumableOffers = consumableOffers;
        
        isFirstLaunch = false;

        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Registers every product in the stored table and starts asynchronous store initialization; it
    /// returns at once if the store is already initialized.
    /// </summary>
    [Obsolete]
    public void InitializePurchasing() {
        if (IsInitialized()) {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach(KeyValuePair<string, ProductType> offer in products) {
            builder.AddProduct(offer.Key, offer.Value);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public void Initialize(Dictionary<string, ProductType> products, ILogger logger) {
        // Removes every static subscriber left from earlier scenes or instances, so callers must
        // subscribe after this call.
        productPurchasedSuccess = null;

        this.logger = logger;
        this.products = products;

        // The check runs after the assignment, so a null logger has already replaced the stored
        // one when this throws.
        if (logger == null) { throw new ArgumentNullException(); }

        isFirstLaunch = false;

        // Skipped when a static controller remains from an earlier initialization, so this call
        // does not trigger OnInitialized.
        if (m_StoreController == null) {
            InitializePurchasing(products);
        }
    }

    public void InitializePurchasing(Dictionary<string, ProductType> products) {
        if (IsInitialized()) {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (KeyValuePair<string, ProductType> product in products) {
            builder.AddProduct(product.Key, product.Value);
            logger.PushMessage("Added " + product.Key + ", type: " + product.Value, LoggerMessageType.Normal);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Throws when the store is not initialized yet, so call it only after OnInitialized, for
    /// example from onInitializingPassed.
    /// </summary>
    public bool IsProductBought(string id) {
        if (m_StoreController == null) {
            logger.PushMessage("m_StoreController is null", LoggerMessageType.Error);
            throw new NullReferenceException();
        }

        Product product = m_StoreController.products.WithID(id);
        
        // A product with a receipt counts as bought.
        if (product.hasReceipt) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Both static references must be set, and OnInitialized fills them together.
    /// </summary>
    private bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProduct(string productId) {
        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);
            logger.PushMessage("Buying attempt " + productId, LoggerMessageType.Normal);

            // Unknown ids and products the store marks as unavailable are logged and not bought.
            if (product != null && product.availableToPurchase) {
                logger.PushMessage(
                    string.Format("Purchasing product asychronously: '{0}'", product.definition.id), 
                    LoggerMessageType.Normal
                );
                // Asynchronous: the result arrives later through ProcessPurchase or
                // OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            } else {
                logger.PushMessage(
                    "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase", LoggerMessageType.Error
                );
            }
        } else {
            logger.PushMessage("BuyProductID FAIL. Not initialized", LoggerMessageType.Error);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Raised after the controller is stored, so handlers can already call IsProductBought.
        if (onInitializingPassed != null) {
            onInitializingPassed();
        }

        logger.PushMessage("OnInitialized: PASS", LoggerMessageType.Normal);
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        logger.PushMessage("OnInitializeFailed InitializationFailureReason:" + error, LoggerMessageType.Error);
    }

    void IPurchaser.BuyCoins(int count) {
    }

    /// <summary>
    /// Subscribers run before Complete is returned; Complete tells the store the purchase needs no
    /// further processing. An exception thrown by a subscriber leaves this method before it
    /// returns.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        string id = args.purchasedProduct.definition.id;
        ProductType type = args.purchasedProduct.definition.type;
        
        if (productPurchasedSuccess != null) {
            productPurchasedSuccess(id, type);
        }

        logger.PushMessage("productPurchasedSuccess(purchasedProductId);", LoggerMessageType.Normal);
        logger.PushMessage("In ProcessPurchase " + id + " - success.", LoggerMessageType.Normal);

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        logger.PushMessage(
            string.Format(
                "OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId,
                failureReason
            ), 
            LoggerMessageType.Error
        );
    }

    /// <summary>
    /// Static, so handlers added through any instance share it; the dictionary overload of
    /// Initialize resets it to null.
    /// </summary>
    public static event Action<string, ProductType> productPurchasedSuccess;
    public event Action onInitializingPassed;
    public static Purchaser Instance { get; private set; }

    /// <summary>
    /// Editor helper that clears Unity IAP's local transaction log.
    /// </summary>
    [ContextMenu("Reset purchases")]
    public void ClearPurchases() {
        UnityPurchasing.ClearTransactionLog();
    }
    
    static bool isFirstLaunch = true;

    string[] consumableOffers;
    string[] nonConsumableOffers;

    Dictionary<string, ProductType> products;
}
