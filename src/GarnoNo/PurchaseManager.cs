using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using GarnoNo;
using UnityEngine.Events;

namespace GarnoNo
{
    /// <summary>
    /// Unity IAP listener for the single non-consumable "removeads" product. Ownership is kept in
    /// PlayerPrefs, not queried from the store.
    /// </summary>
    public class PurchaseManager : MonoSingleton<PurchaseManager>, IStoreListener
    {
        public UnityAction<PurchaseEventArgs> OnAdsRemoved = null;

        private IStoreController controller;
        private IExtensionProvider extensions;

        public bool HasAds
        {
            // Defaults to 1, so ads stay on until a purchase is processed on this device.
            get { return PlayerPrefs.GetInt("RemoveAdsKey", 1) == 1; }
            set { PlayerPrefs.SetInt("RemoveAdsKey", value ? 1 : 0); }
        }

        public override void Init()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // The same identifier is used on both stores.
            builder.AddProduct("removeads", ProductType.NonConsumable, new IDs()
            {
                {"removeads",GooglePlay.Name},
                {"removeads",MacAppStore.Name}
            });
            // Purchase and RestorePurchases only log and return until OnInitialized has stored the
            // controller and extensions.
            UnityPurchasing.Initialize(this, builder);
        }

        #region Public Methods
        /// <summary>
        /// Removes Ads permanently
        /// </summary>
        public void RemoveAds()
        {
            Purchase("removeads");
        }

        #endregion

        /// <summary>
        /// Returns nothing. The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public void Purchase(string productId)
        {
            if (IsInitialized())
            {
                Product product = controller.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    controller.InitiatePurchase(product);
                }
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("Purchase: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initiailization.
                Debug.Log("Purchase FAIL. Not initialized.");
            }
        }

        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = extensions.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    if (result == true)
                    {
                        Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                    }
                });
            }
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
            // End of Apple-specific scoped purchase restore handling.
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.

            // Overall Purchasing system, configured with products for this application.
            this.controller = controller;
            // Store specific subsystem, for accessing device-specific store features.
            this.extensions = extensions;


        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {        
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        }

        /// <summary>
        /// Called for new and restored purchases alike, so the grant below must be safe to repeat.
        /// Returning Complete tells the store the purchase is handled. Other product ids are
        /// completed without any grant.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("Starts Here");
            Debug.Log("Id" + e.purchasedProduct.definition.id);
            Debug.Log("Currency " + e.purchasedProduct.metadata.isoCurrencyCode);
            Debug.Log("localizedPrice " + e.purchasedProduct.metadata.localizedPrice);
            Debug.Log("transactionID " + e.purchasedProduct.transactionID);

            if (String.Equals(e.purchasedProduct.definition.id, "removeads", StringComparison.Ordinal))
            {
                // Ads are removed before the receipt is parsed for attribution.
                HasAds = false;
                MonoSingleton<AdsManager>.Instance.DestroyBanner();
                if (OnAdsRemoved != null)
                    OnAdsRemoved(e);

                string isoCurrencyCode = e.purchasedProduct.metadata.isoCurrencyCode;

                // The receipt is Unity IAP's JSON wrapper. Its Payload string holds the store's
                // own receipt.
                var decode = (Dictionary<string, object>)MiniJson.JsonDecode(e.purchasedProduct.receipt);
                if (decode != null)
                {
                    string payload = (string)decode["Payload"]; // The `Payload contains the receipt to send to Tenjin.
                    string ProductId = e.purchasedProduct.definition.id;
                    double localizedPriceValue = (double)e.purchasedProduct.metadata.localizedPrice;

                    Dictionary<string, object> payloadDictionary = (Dictionary<string, object>)MiniJson.JsonDecode(payload);

                    // Only a payload that itself decodes to JSON, as Google Play's json and
                    // signature pair does, is reported to Tenjin.
                    if (payloadDictionary != null)
                    {
                        // For Android
                        string Receipt = (string)payloadDictionary["json"];   // json contains Receipt
                        string Signature = (string)payloadDictionary["signature"];  // signature contains Signature
                        // Quantity is 1 because the product is non-consumable.
                        CompletedAndroidPurchase(ProductId, isoCurrencyCode, 1, localizedPriceValue, Receipt, Signature);
                    }
                }

                
            }

            return PurchaseProcessingResult.Complete;
        }

        // Android
        private static void CompletedAndroidPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature)
        {
            MonoSingleton<TenjinSDKManager>.Instance.BaseTenjin.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, null, Receipt, Signature);
        }

        // iOS
        private static void CompletedIosPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt)
        {
            MonoSingleton<TenjinSDKManager>.Instance.BaseTenjin.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, TransactionId, Receipt, null);
        }

        /// <summary>
        /// Handles the situation when the purchase fails.
        /// </summary>
        /// <param name="i">Failed product</param>
        /// <param name="p">Reasons for failure</param>
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            if (p == PurchaseFailureReason.PurchasingUnavailable)
            {

            }
        }

        /// <summary>
        /// Check if purchase systems are initialized;
        /// </summary>
        /// <returns>Returns the store is initialized.</returns>
        bool IsInitialized()
        {
            // Both references are set together in OnInitialized.
            return controller != null && extensions != null;
        }
    }
}
