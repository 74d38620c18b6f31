/*
 * Scene-level front end for platform services. Awake creates the product collection and picks the
 * provider, and Init must follow to register the manager as the provider's listener. Game code
 * calls the manager's request methods, which forward to the provider. The provider later answers
 * through the listener callbacks, and each callback re-raises the matching event if anything
 * subscribed. Purchases are refused up front with a failure event while the provider is not ready.
 */
using Dravetix.ColorRoad;
using Dravetix.Platform.Android;
using System;
using UnityEngine;

namespace Dravetix.Platform
{
    public class ServiceProviderManager : MonoBehaviour, IServiceProviderListener
    {
        /// <summary>
        /// Returns the instance registered in Awake; once that is cleared or destroyed, searches
        /// the scene and logs, returning null, if none is found.
        /// </summary>
        public static ServiceProviderManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(ServiceProviderManager)) as ServiceProviderManager;

                    if (!instance)
                    {
                        Debug.Log("Can not find PlatformManager instance");
                    }
                }

                return instance;
            }
        }

        public event Action<PurchaseArgs> PurchaseSucceeded;
        public event Action<PurchaseArgs, string> PurchaseFailed;
        public event Action<PurchaseArgs> RestoreProductItem;
        public event Action StoreInitCompleted;

        public event Action<bool> StartRecordComplete;
        public event Action<bool> StopRecordComplete;

        public event Action<bool> OnGameExitComplete;
        public event Action OnShowGameExitComplete;

        public IServiceProvider CurrentSP
        {
            get
            {
                return currentSP;
            }
        }

        public ProductDataCollection Products
        {
            get
            {
                return products;
            }
        }

        private void OnDisable()
        {
            // Clearing the static reference makes the next Instance access search the scene again
            // rather than return a disabled object.
            instance = null;
        }

        private void Awake()
        {
            instance = this;
            products = new ProductDataCollection();
            // Products exists before the provider is chosen, so Init can hand both to it.
            currentSP = CreateServiceProvider();
        }

        private IServiceProvider CreateServiceProvider()
        {
            return WBServiceProvider.Instance;
        }

        public void Init()
        {
            // Must run after Awake; until then the provider has not been given a listener or a
            // product collection for callbacks and price lookups.
            currentSP.Setup(this, products);
        }

        public void OnInitialized()
        {
            if (StoreInitCompleted != null)
            {
                StoreInitCompleted();
            }
        }

        public void Purchase(PurchaseArgs product)
        {
            // The not-ready case reports failure synchronously, with a localized message as the
            // error text, and the provider is not called.
            if (!currentSP.IsReady)
            {
                string wait = Localization.Instance.Get(1215);
                Debug.Log(wait);
                OnPurchaseFailed(product, wait);
                return;
            }

            currentSP.Purchase(product);
        }

        public void RestorePurchases()
        {
            currentSP.RestorePurchases();
        }

        public void RateGame()
        {
            currentSP.RateGame();
        }

        public void ShowForum()
        {
            currentSP.ShowForum();
        }

        public void StartRecord()
        {
            currentSP.StartRecord();
        }

        public void StopRecording()
        {
            currentSP.StopRecording();
        }

        public string GetLocalizedPriceString(string productID)
        {
            // Returns whatever the provider formats; with DummyServiceProvider this is "$" plus a
            // two-decimal default price.
            string priceString = currentSP.GetLocalizedPriceString(productID);
            return priceString;
        }

        public void ExitGame()
        {
            currentSP.ExitGame();
        }

        public void OnPurchaseFailed(PurchaseArgs product, string error)
        {
            // Each callback checks for subscribers first, because raising an event with none
            // attached throws a NullReferenceException.
            if (PurchaseFailed != null)
            {
                PurchaseFailed(product, error);
            }
        }

        public void OnPurchaseSucceeded(PurchaseArgs product)
        {
            if (PurchaseSucceeded != null)
            {
                PurchaseSucceeded(product);
            }
        }

        public void OnRestoreProductItem(PurchaseArgs product)
        {
            if (RestoreProductItem != null)
            {
                RestoreProductItem(product);
            }
        }

        public void OnStartRecord(bool success)
        {
            if (StartRecordComplete != null)
            {
                StartRecordComplete(success);
            }
        }

        public void OnStopRecord(bool success)
        {
            if (StopRecordComplete != null)
            {
                StopRecordComplete(success);
            }
        }

        public void OnGameExit(bool isExit)
        {
            if (OnGameExitComplete != null)
            {
                OnGameExitComplete(isExit);
            }
        }

        public void OnShowGameExit()
        {
            if (OnShowGameExitComplete != null)
            {
                OnShowGameExitComplete();
            }
        }

        private IServiceProvider currentSP;
        private ProductDataCollection products;

        private static ServiceProviderManager instance;
    }
}
