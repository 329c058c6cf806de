using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace CompleteProject
{
    // Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        public static string gems_30 = "30_gems" ;
        public static string gems_150 = "150_gems";
        public static string gems_300 = "300_gems";  

        /// <summary>
        /// These are static so they outlive this component, and a later Purchaser's Start skips
        /// initialization once they are set.
        /// </summary>
        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.


        public Text gems30;
        public Text gems150;
        public Text gems300;

        /// <summary>
        /// OnInitialized runs only for the instance that started initialization, so a later
        /// instance never fills its own price labels.
        /// </summary>
        void Start()
        {
            // If we haven't set up the Unity Purchasing reference
            if (m_StoreController == null)
            {
                // Begin to configure our connection to Purchasing
                InitializePurchasing();
            }
        }


        public void buy30()
        {
            BuyProductID(gems_30);
            // This is logged after the buy request even when BuyProductID refused it, so it counts
            // taps, not purchases.
            GoogleAnalyticsV4.instance.LogEvent("Market", "Clicked", "Clicked 30 Gems", 1);
        }


        public void buy150()
        {
            BuyProductID(gems_150);
            GoogleAnalyticsV4.instance.LogEvent("Market", "Clicked", "Clicked 150 Gems", 1);
        }


        public void buy300()
        {
            BuyProductID(gems_300);
            GoogleAnalyticsV4.instance.LogEvent("Market", "Clicked", "Clicked 300 Gems", 1);
        }



        public void InitializePurchasing()
        {
            // If we have already connected to Purchasing ...
            if (IsInitialized())
            {
                // ... we are done here.
                return;
            }

            // Create a builder, first passing in a suite of Unity provided stores.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Add a product to sell / restore by way of its identifier, associating the general identifier
            // with its store-specific identifiers.
            builder.AddProduct(gems_30, ProductType.Consumable, new IDs(){{"30_gems", GooglePlay.Name},});
            // Each store-specific id equals the general id, so storeSpecificId in OnPurchaseFailed
            // reports the same string.
            builder.AddProduct(gems_150, ProductType.Consumable, new IDs(){{"150_gems", GooglePlay.Name},});
            builder.AddProduct(gems_300, ProductType.Consumable, new IDs(){{"300_gems", GooglePlay.Name},});

            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
            // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        /// <summary>
        /// Both references are assigned together in OnInitialized.
        /// </summary>
        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }


        /// <summary>
        /// Failures are only logged, and the caller gets no result.
        /// </summary>
        void BuyProductID(string productId)
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
 
        //  
        // --- IStoreListener
        //
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;


            // These literals must match the ids given to AddProduct. WithID returns null for an
            // unknown id and the metadata access would then throw. All three Text fields must be
            // assigned.
            gems30.text = m_StoreController.products.WithID("30_gems").metadata.localizedPriceString;
            gems150.text = m_StoreController.products.WithID("150_gems").metadata.localizedPriceString;
            gems300.text = m_StoreController.products.WithID("300_gems").metadata.localizedPriceString;


        }

        /// <summary>
        /// Nothing retries here, and Start will not run again, so every buy call just logs "Not
        /// initialized" until the component is recreated.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            GoogleAnalyticsV4.instance.LogEvent("Market", "OnInitializeFailed", error.ToString(), 1);
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
           
  
        }


        /// <summary>
        /// Returning Complete tells Unity Purchasing the consumable is finished, so it is not
        /// replayed at next launch. Gems are therefore written to PlayerPrefs before the return.
        /// </summary>
        public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // Every purchase first deletes the Unity/UnityPurchasing folder under
            // persistentDataPath, recursively, if it exists. An IO exception here would leave
            // ProcessPurchase before any gems are credited.
            if (System.IO.Directory.Exists(System.IO.Path.Combine(System.IO.Path.Combine(Application.persistentDataPath, "Unity"), "UnityPurchasing")))
            {
                System.IO.Directory.Delete(System.IO.Path.Combine(System.IO.Path.Combine(Application.persistentDataPath, "Unity"), "UnityPurchasing"), true);

            }
            // The comparison is ordinal and case-sensitive, so the id must match the constant
            // exactly.
            if (String.Equals(args.purchasedProduct.definition.id, gems_30, StringComparison.Ordinal))
            {
                GoogleAnalyticsV4.instance.LogEvent("Market", "Purchased", "PASSED 30 Gems", 1);

                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                // A missing "diamond" key counts as 10, so a first 30-gem purchase stores 40, not
                // 30.
                PlayerPrefs.SetInt("diamond", PlayerPrefs.GetInt("diamond", 10) + 30);
                // Menu.instance must exist when a purchase arrives, or this throws after the gems
                // are already saved.
                Menu.instance.set_diamond_value();

            }

            else if (String.Equals(args.purchasedProduct.definition.id, gems_150, StringComparison.Ordinal))
            {
                GoogleAnalyticsV4.instance.LogEvent("Market", "Purchased", "PASSED 150 Gems", 1);

                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("diamond", PlayerPrefs.GetInt("diamond", 10) + 150);
                Menu.instance.set_diamond_value();

              
            }
            else if (String.Equals(args.purchasedProduct.definition.id, gems_300, StringComparison.Ordinal))
            {
                GoogleAnalyticsV4.instance.LogEvent("Market", "Purchased", "PASSED 300 Gems", 1);

                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("diamond", PlayerPrefs.GetInt("diamond", 10) + 300);
                Menu.instance.set_diamond_value();
            }
            else
            {
                // An unrecognized product is only logged and still returns Complete, so the store
                // will not deliver it again.
                GoogleAnalyticsV4.instance.LogEvent("Market", "Purchase FAIL", args.purchasedProduct.definition.id, 1);

                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, 
            // and when that save is delayed.
            return PurchaseProcessingResult.Complete;
        }


        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            GoogleAnalyticsV4.instance.LogEvent("Market", "Purchase FAIL: " + product.definition.storeSpecificId, failureReason.ToString(), 1);

            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }
    }
}
