using System;
using UnityEngine;

namespace Dravetix.Platform
{
    public class DummyServiceProvider : MonoBehaviour, IServiceProvider
    {
        /// <summary>
        /// Creates a new GameObject carrying this component when none exists or the previous one
        /// was destroyed, since Unity's bool conversion treats destroyed objects as false.
        /// </summary>
        public static DummyServiceProvider Instance
        {
            get
            {
                if(!instance)
                {
                    instance = CreateInstance();
                }

                return instance;
            }
        }

        private static DummyServiceProvider CreateInstance()
        {
            GameObject go = new GameObject("DummyServiceProvider");
            DummyServiceProvider provider = go.AddComponent<DummyServiceProvider>();

            return provider;
        }

        public bool IsReady
        {
            get { return true; }
        }

        private void Awake()
        {
            Debug.Log("Created DummyServiceProvider");
            // Survives scene changes so the cached static instance stays valid.
            DontDestroyOnLoad(gameObject);          
        }

        private void Update()
        {
            // Runs the queued callback once, then clears it so it fires only one time.
            if(pendingAction != null)
            {
                pendingAction();
                pendingAction = null;
            }
        }

        public void Setup(IServiceProviderListener listener, ProductDataCollection collection)
        {
            this.listener = listener;
            productCollection = collection;
        }

        public void Initialize()
        {

        }

        public bool CanPurchase(string productID)
        {
            return true;
        }

        public void Purchase(PurchaseArgs args)
        {
            if (listener == null)
            {
                Debug.LogWarning("Listener is null");
                return;
            }

            if (enableDebug)
            {
                Debug.LogFormat("DummyStore purchase product {0}", args.ToJson());
            }

            // Only one callback is held, so a second Purchase before the next Update replaces the
            // first and only the later one is reported.
            this.pendingAction = () => listener.OnPurchaseSucceeded(args);
        }

        public void RateGame()
        {
        }

        public void ShowForum()
        {

        }

        public void StartRecord()
        {

        }

        public void StopRecording()
        {

        }

        public void RestorePurchases()
        {

        }

        /// <summary>
        /// Setup must have supplied the collection before any price method runs. Formats the
        /// default price with two decimals, e.g. 0.99 gives "$ 0.99" and 3 gives "$ 3.00".
        /// </summary>
        public string GetLocalizedPriceString(string productID)
        {
            var productData = productCollection.GetProductDataByProductID(productID);
            string ret = string.Format("$ {0:F2}", productData.defaultPrice);
            return ret;
        }

        public string GetLocalizedCurrencyCode(string productID)
        {
            var productData = productCollection.GetProductDataByProductID(productID);
            string ret = "USD";
            return ret;
        }

        public decimal GetLocalizedPrice(string productID)
        {
            var productData = productCollection.GetProductDataByProductID(productID);
            decimal ret = productData.defaultPrice;
            return ret;
        }

        public void ExitGame()
        {
            Application.Quit();
        }

        private IServiceProviderListener listener;
        private ProductDataCollection productCollection;

        private Action pendingAction;
        private bool enableDebug = false;
        private static DummyServiceProvider instance;


    }
}
