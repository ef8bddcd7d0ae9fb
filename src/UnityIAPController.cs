/*
 * Connects Unity Purchasing to the IAPController interface. Init registers every product as a
 * consumable and starts asynchronous setup. OnInitialized stores the store controller and sets
 * ready; until then purchases and restores are refused and prices read as "-". Purchases are
 * started by id, and their outcome comes back through ProcessPurchase(PurchaseEventArgs) or
 * OnPurchaseFailed, both of which report to the IPurchaseProcessor given to Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public sealed class UnityIAPController : IAPController, IStoreListener
{
    private IStoreController controller;         // The Unity Purchasing system.
    private IExtensionProvider extensionProvider; // The store-specific Purchasing subsystems.

    private IPurchaseProcessor purchaseProcessor;

    public override bool ready { get { return _ready; } protected set { _ready = value; } }

    /// <summary>
    /// Set once Init has started setup, separate from ready, which waits for the store's answer.
    /// </summary>
    private bool initialized = false;
    private bool _ready = false;

    public override void Init(IEnumerable<IiapID> products, IPurchaseProcessor processor)
    {
        UnityEngine.Debug.Log("Initializing unity IAP");
        // Later calls return early even when the first initialization failed, since initialized is
        // set right after the request.
        if (initialized)
        {
            return;
        }

        UnityEngine.Debug.Log("Actually performing initialization tasks");
        purchaseProcessor = processor;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Outside iPhone each product is registered under its shop id, with per-store ids for
        // Google Play and the Apple App Store. On iPhone it is registered under its iOS id alone,
        // so store lookups there use that id.
        if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            foreach (var iap in products) {
                builder.AddProduct(
                    iap.id, ProductType.Consumable,
                    new IDs {
                        { iap.iap_id_android, GooglePlay.Name },
                        { iap.iap_id_ios, AppleAppStore.Name }
                    }
                );
            }
        }
        else {
            foreach (var iap in products) {
                builder.AddProduct(iap.iap_id_ios, ProductType.Consumable);
            }
        }
        // Setup finishes later in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
        initialized = true;
    }

    /// <summary>
    /// A missing or unavailable product only logs a warning, and no result reaches the purchase
    /// processor.
    /// </summary>
    public override void ProcessPurchase(string id)
    {
        if (!ready)
        {
            UnityEngine.Debug.LogWarning("UnityIAP not ready yet.");
            return;
        }

        UnityEngine.Debug.Log("Trying to buy " + id);
        var product = controller.products.WithID(id);

        if (product != null && product.availableToPurchase) {
            controller.InitiatePurchase(product);
        } else {
            UnityEngine.Debug.LogWarning("product '"+ id +"' cannot be found or unavailable for purchase.");
        }
    }

    public override string GetPrice(string id)
    {
        UnityEngine.Debug.Log("GetPrice("+ id +")");
        if (!ready)
        {
            // A store that is not ready gives "-"; a ready store without the product gives an
            // empty string.
            return "-";
        }

        var product = controller.products.WithID(id);

        if (product != null && product.availableToPurchase) {
            return product.metadata.localizedPriceString;
        } else {
            UnityEngine.Debug.LogWarning("product '"+ id +"' cannot be found or unavailable for purchase.");
            return string.Empty;
        }
    }

    public override void Restore()
    {
        if (!ready) {
            UnityEngine.Debug.LogWarning(
                    "Cannot restore transactions: UnityIAP not ready yet");
            return;
        }

        // Restore purchases only necessary in IOS. In Android, google play
        // takes care of it.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer ||
            UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer) {
            // Fetch the Apple store-specific subsystem.
            var apple = extensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                UnityEngine.Debug.Log("Restore result: " + result);
            });
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        UnityEngine.Debug.Log("OnInitialized");
        this.controller = controller;
        extensionProvider = extensions;
        ready = true;
    }

    /// <summary>
    /// Failure only logs; ready stays false, so later purchases and restores are refused and prices
    /// read as "-".
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        switch (error) {
            case InitializationFailureReason.PurchasingUnavailable:
                UnityEngine.Debug.Log("InitializeFailed: purchasing unavailable");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                UnityEngine.Debug.Log("InitializeFailed: no products");
                break;
            case InitializationFailureReason.AppNotKnown:
                UnityEngine.Debug.Log("InitializeFailed: app not known");
                break;
            default:
                UnityEngine.Debug.Log("Initialize failed from unknown reason");
                break;
        }

        UnityEngine.Debug.Log(error.ToString());
    }

    /// <summary>
    /// Every completed store purchase is reported as a success, and returning Complete tells Unity
    /// Purchasing the consumable needs no further processing.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // inform purchase processor
        purchaseProcessor.PurchaseCompleted(e.purchasedProduct.definition.id,
                                            true);
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Reports the failure to the purchase processor under the product's definition id.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        UnityEngine.Debug.LogWarning("Purchase failed for " + product.definition.id + ": " + reason);
        purchaseProcessor.PurchaseCompleted(product.definition.id, false);
    }
}

public class iOSIAPController: IAPController
{
    public override void Init(IEnumerable<IiapID> products, IPurchaseProcessor processor)
    {
        throw new NotImplementedException("Android IAP not implemented yet!");
    }

    public override void ProcessPurchase(string id)
    {
        throw new NotImplementedException("iOS IAP not implemented yet!");
    }
    public override string GetPrice(string id)
    {
        throw new NotImplementedException("iOS IAP not implemented yet!");
    }

    public override void Restore()
    {
        throw new NotImplementedException("Android IAP not implemented yet!");
    }
}
