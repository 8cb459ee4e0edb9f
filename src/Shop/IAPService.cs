using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Shop
{
    /// <summary>
    /// Lifecycle for handling IAP via Unity's system.
    /// </summary>
    public class IAPService : SingletonMonoBehavior<IAPService>, IStoreListener
    {
        /// <summary>
        /// Static, so the store handles are shared by all instances. IsInitialized needs both to be
        /// non-null.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;

        /// <summary>
        /// Only set in Init, so nothing is logged before Init runs.
        /// </summary>
        bool _debug;
        public bool _forceInitError = false;
        UnityEngine.Purchasing.InitializationFailureReason _fakeInitError = UnityEngine.Purchasing.InitializationFailureReason.AppNotKnown;
        public IAP_InitCallback _initCallback;
        public IAP_PurchaseCallback _purchaseCallback;
        public IAP_RestoreCallback _restoreCallback;

        public List<IAPProduct> _registeredProducts;
        public UnityEngine.Purchasing.InitializationFailureReason _lastInitFailReason;

        private void Log(System.Object msg)
        {
            if (!_debug) return;
            print("<color=blue>IAPService: </color>" + msg);
        }

        public void Init(bool debug, List<IAPProduct> products, IAP_InitCallback initCallback, IAP_PurchaseCallback purchaseCallback,
            IAP_RestoreCallback restoreCallback)
        {
            // A second Init after success is ignored, so new products or callbacks are not
            // applied. After a failed init the controller stays null, so Init can run again.
            if (IsInitialized())
            {
                return;
            }

            _debug = debug;
            var module = StandardPurchasingModule.Instance();

            var builder = ConfigurationBuilder.Instance(module);

            foreach (IAPProduct product in products)
            {
                builder.AddProduct(product._id, product._type);
            }

            // IsValidProduct reads this list, so it must be set before any purchase can reach
            // ProcessPurchase.
            _registeredProducts = products;
            _initCallback = initCallback;
            _purchaseCallback = purchaseCallback;
            _restoreCallback = restoreCallback;

            // Runs asynchronously. The result comes back through OnInitialized or
            // OnInitializeFailed, which both invoke _initCallback.
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }


        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Routes a real success down the failure path. The controller is never stored, so
            // IsInitialized stays false.
            if(_forceInitError)
            {
                OnInitializeFailed(_fakeInitError);
                return;
            }
            Log("OnInitialized: PASS");
            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            // The reason argument means nothing when the flag is true. Callers should check the
            // bool first.
            _initCallback.Invoke(true, controller, UnityEngine.Purchasing.InitializationFailureReason.AppNotKnown);
        }

        public void OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason error)
        {
            Log($"OnInitializeFailed InitializationFailureReason:" + error);
            // Kept so callers can read the failure reason after the callback has fired.
            _lastInitFailReason = error;
            _initCallback.Invoke(false, null, error);
        }

        public bool IsValidProduct(string id)
        {
            for (int i = 0; i < _registeredProducts.Count; i++)
            {
                var product = _registeredProducts[i];
                // Ordinal, case-sensitive match against the IDs passed to Init.
                if(string.Equals(id, product._id, StringComparison.Ordinal)){
                    return true;
                }
            }
            return false;
        }

        public void BuyProductID(string productId)
        {
            // When not initialized, no callback is invoked and the only trace is a debug log, so
            // callers get no signal.
            if (!IsInitialized())
            {
                Log($"BuyProductID FAIL. Not initialized.");
                return;
            }

            // Buy the product using its general identifier. 
            // Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                var str = "BuyProductID for id: " + productId + ". FAIL. Not purchasing product, either is not found or is not available for purchase.";
                if(product == null)
                {
                    Log(str + " Product was null.");
                }
                else
                {
                    Log(str + " Product " + product.definition.id + " had availability set as: " + product.availableToPurchase);
                }
                
            }
        }

        /// <summary>
        /// Main purchase callback
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            var id = args.purchasedProduct.definition.id;
            if (IsValidProduct(id))
            {
                Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", id));
                _purchaseCallback.Invoke(true, args.purchasedProduct, PurchaseFailureReason.Unknown);
            }
            else 
            {
                Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", id));
                // An unrecognized product is reported as a failure with reason Unknown.
                _purchaseCallback.Invoke(false, args.purchasedProduct, PurchaseFailureReason.Unknown);
            }
            // Complete tells Unity IAP the transaction is finished and will not be delivered
            // again, even for unrecognized IDs. Content must therefore be granted inside
            // _purchaseCallback before this returns.
            return PurchaseProcessingResult.Complete;
        }

        // COMMON CALLBACK
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Logs the store-specific ID, which can differ from the definition ID used everywhere
            // else.
            Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                    product.definition.storeSpecificId, failureReason));

            _purchaseCallback.Invoke(false, product, failureReason);
        }

        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Log($"RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((bool result) =>
                {
                    // True only means the restore request went through. Restored items arrive one
                    // by one through ProcessPurchase, which is why the result is CONTINUING rather
                    // than final.
                    _restoreCallback.Invoke((result == true) ? PurchaseRestoreResult.CONTINUING : PurchaseRestoreResult.FAILED_UNKNOWN);
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                _restoreCallback.Invoke(PurchaseRestoreResult.ERROR_UNAVAILABLE_PLATFORM);
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }
    }
}
