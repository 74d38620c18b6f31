/*
 * Bridges the game to an Android Java plugin for payment, ads, promoted apps, community pages and
 * analytics events. Most outgoing calls go through SendToJava, which queues a named Java method on
 * the activity's UI thread; queries that return a value use javaObject.Call directly. Replies
 * arrive as JSON in NotifyCallback. It looks up the method name in messageHandlers and passes the
 * args string to a handler. That handler parses it and then raises an event, runs a stored
 * callback or notifies the listener. Setup must supply the listener and product table before any
 * pay, price or exit call.
 */
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Dravetix.MVVM;
using Dravetix.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dravetix.Platform.Android
{
    public class WBServiceProvider : UnityEngine.MonoBehaviour, IServiceProvider
    {
        // Java class name
        public const string JavaClassName = "com.welsato.rollball.wb.WBServiceProvider";

        /// <summary>
        /// Each of these three events is raised only by its matching reply handler, after the args
        /// are parsed; with no subscriber the parsed reply is dropped.
        /// </summary>
        internal event System.Action<AdsStatusChanged> AdsStatusChangeEvent;

        internal event System.Action<RequestAdsAddGameCoinResult> RequestAdsAddGameCoinEvent;

        internal event System.Action<AdsOpenResult> AdsOpenResultEvent;

        // Callback delegate
        private System.Action<PromoteAppInfo> pendingGetPromoteAppsCallback;

        private static WBServiceProvider instance;

        // Java class proxies
        private UnityEngine.AndroidJavaClass javaClass;
        /// <summary>
        /// The plugin object returned by the Java class's static GetInstance; every call into the
        /// plugin goes through it.
        /// </summary>
        private UnityEngine.AndroidJavaObject javaObject;
        /// <summary>
        /// The current Unity activity, used only to post calls onto its UI thread.
        /// </summary>
        private UnityEngine.AndroidJavaObject mainActivity;

        private ProductDataCollection products;
        private IServiceProviderListener listener;
        /// <summary>
        /// The purchase awaiting a pay reply; OnLaunchGoodsPay reports against it and then clears
        /// it, so only one purchase is tracked at a time.
        /// </summary>
        private PurchaseArgs pendingProduct;

        private bool pluginInitialized = false;

        // sets to true to enable debug
        private bool enableDebug = false;

        /// <summary>
        /// Maps a reply's method name to its handler; RegisterHandlers fills it once during Awake.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Action<string>> messageHandlers;

        public static WBServiceProvider Instance
        {
            get
            {
                // Unity's bool conversion also treats a destroyed component as missing, so a new
                // host object is made after destruction.
                if (!instance)
                {
                    instance = CreateInstance();
                }
                return instance;
            }
        }

        static WBServiceProvider CreateInstance()
        {
            var gameObject = new UnityEngine.GameObject("WBServiceProvider");
            // AddComponent on a new active object runs Awake at once, so the Java proxies exist
            // before Instance returns.
            var newInstance = gameObject.AddComponent<WBServiceProvider>();
            return newInstance;
        }

        public bool IsReady
        {
            get { return pluginInitialized; }
        }

        void Awake()
        {
            if (enableDebug)
            {
                UnityEngine.Debug.LogFormat("Created {0}", this.GetType().Name);
            }

            // Attaches this thread to the JVM before any Java proxy is created, because JNI calls
            // need an attached thread.
            UnityEngine.AndroidJNI.AttachCurrentThread();
            javaClass = new UnityEngine.AndroidJavaClass(JavaClassName);
            javaObject = javaClass.CallStatic<UnityEngine.AndroidJavaObject>("GetInstance");

            // The using block releases only the UnityPlayer class proxy; mainActivity is a
            // separate reference that stays live.
            using (var jo = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                mainActivity = jo.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
            }

            // Setup java callback
            this.messageHandlers = new System.Collections.Generic.Dictionary<string, System.Action<string>>();
            RegisterHandlers();

            // Don't destroy on scene changed
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each method name can be registered only
        /// once.
        /// </summary>
        private void RegisterHandlers()
        {
            messageHandlers.Add("OnLaunchGoodsPay", OnLaunchGoodsPay);
            messageHandlers.Add("OnGameExit", OnGameExit);
            messageHandlers.Add("OnUserExchangeCode", OnUserExchangeCode);
            messageHandlers.Add("OnAdsStatusChanged", OnAdsStatusChanged);
            messageHandlers.Add("OnAdsRequestAddGameCoin", OnAdsRequestAddGameCoin);
            messageHandlers.Add("OnAdsOpenResult", OnAdsOpenResult);
            messageHandlers.Add("OnGetPromoteApps", OnGetPromoteApps);
        }

        /// <summary>
        /// Until this runs, listener and products stay null, so pay, price and exit calls throw;
        /// IsReady becomes true only here.
        /// </summary>
        public void Setup(IServiceProviderListener listener, ProductDataCollection products)
        {
            this.listener = listener;
            this.products = products;
            this.pluginInitialized = true;
        }

        #region Pay

        public void Purchase(PurchaseArgs product)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.LogFormat("Purchase: product={0}", product.ToJson());
            }

            // The ID is checked first, so an unknown product is logged and dropped before the
            // pending state changes.
            ProductData productData = products.GetProductDataByProductID(product.productID);
            if (productData == null)
            {
                UnityEngine.Debug.LogError("Invalid productID");
                return;
            }
            // A purchase that is still pending is overwritten with only a warning; a late reply
            // for it is then reported against the new product.
            if (pendingProduct != null)
            {
                UnityEngine.Debug.LogWarningFormat("PendingProduct is not null");
            }
            pendingProduct = product;
            DoPurchase(product);
        }

        void DoPurchase(PurchaseArgs product)
        {
            // Query product info
            var productData = products.GetProductDataByProductID(product.productID);
            // The cast truncates a decimal price: a defaultPrice of 6.5 becomes 6.
            int productPrice = (int)productData.defaultPrice;
            if (enableDebug)
            {
                // With debugging on, the amount is forced to 1 before scaling, so 100 is sent.
                productPrice = 1;
            }
            if (enableDebug)
            {
                const string kDesp = "商品描述：{0}";
                string desp = string.Format(kDesp, productData.productName);

                UnityEngine.Debug.Log(desp);
            }

            var requestInfo = new GoodsRequestInfo();
            // Sent in hundredths of the price unit: a price of 6 goes out as 600.
            requestInfo.productPrice = productPrice * 100;
            requestInfo.productName = productData.productName;
            // productId carries the table's VIGamePayCode, not the game's productID.
            requestInfo.productId = productData.VIGamePayCode;
            requestInfo.productDesc = productData.productName;
            // The outcome arrives later through the OnLaunchGoodsPay reply.
            SendToJava("LaunchGoodsPay", requestInfo.ToJson());
        }

        public void ExitGame()
        {
            // IsExitGame asks the plugin synchronously. On yes the plugin's exit flow runs;
            // otherwise the listener shows the game's own exit prompt.
            if (IsExitGame())
            {
                SendToJava("ExitGame");
            }
            else
            {
                listener.OnShowGameExit();
            }
        }

        public void RestorePurchases()
        {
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

        /// <summary>
        /// Builds the text as the symbol from GetLocalizedCurrencyCode followed by defaultPrice;
        /// for an ID with no product data, productData is null and reading defaultPrice throws.
        /// </summary>
        public string GetLocalizedPriceString(string productID)
        {
            var productData = products.GetProductDataByProductID(productID);
            var currencyCode = GetLocalizedCurrencyCode(productID);
            return string.Format("{0}{1}", currencyCode, productData.defaultPrice);
        }

        public string GetLocalizedCurrencyCode(string productID)
        {
            // The same symbol is returned for every productID.
            return "￥";
        }

        public decimal GetLocalizedPrice(string productID)
        {
            var productData = products.GetProductDataByProductID(productID);
            return productData.defaultPrice;
        }

        #endregion Pay

        #region Promote

        /// <summary>
        /// Only one callback is held. A second call before the reply replaces the first, and the
        /// stored callback is kept after use.
        /// </summary>
        public void GetPromoteApps(System.Action<PromoteAppInfo> callback)
        {
            pendingGetPromoteAppsCallback = callback;
            SendToJava("GetPromoteApps");
        }

        public void ClickPromoteApp(string itemID)
        {
            SendToJava("ClickPromoteApp", itemID);
        }

        public void ShowPromoteApp(string itemID)
        {
            SendToJava("ShowPromoteApp", itemID);
        }

        /// <summary>
        /// This is a direct JNI call on the calling thread that returns the plugin's value
        /// synchronously, unlike the queued SendToJava calls.
        /// </summary>
        public int GetPaymentButtonType(int payID)
        {
            return javaObject.Call<int>("GetPaymentButtonType", payID);
        }

        #endregion Promote

        #region Community

        public void UserExchangeCode(string code)
        {
            SendToJava("UserExchangeCode", code);
        }

        public void OpenActivityPage()
        {
            SendToJava("OpenActivityPage");
        }

        public void OpenNoticePage()
        {
            SendToJava("OpenNoticePage");
        }

        public void OpenRank()
        {
            SendToJava("OpenRank");
        }

        #endregion Community

        public void OpenUserLisence()
        {
            SendToJava("OpenUserLisence");
        }

        public int GetMarketType()
        {
            return javaObject.Call<int>("GetMarketType");
        }

        public int GetGiftControl(int ctrl)
        {
            return javaObject.Call<int>("GetGiftControl", ctrl);
        }

        public bool IsMoreGame()
        {
            return javaObject.Call<bool>("IsMoreGame");
        }

        public void OpenMoreGame()
        {
            SendToJava("OpenMoreGame");
        }

        public bool IsExitGame()
        {
            return javaObject.Call<bool>("IsExitGame");
        }

        public void SystemExitGame()
        {
            SendToJava("SystemExitGame");
        }

        #region Advertisement

        public void OpenAds(string adPositionName)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.Log("OpenAds : " + adPositionName);
            }
            SendToJava("OpenAds", adPositionName);
        }

        public bool CheckAdIsReady(string adPositionName)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.Log("CheckAdIsReady : " + adPositionName);
            }
            return javaObject.Call<bool>("CheckAdIsReady", adPositionName);
        }

        public void CloseAds(string adPositionName)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.Log("CloseAds : " + adPositionName);
            }
            SendToJava("CloseAds", adPositionName);
        }

        public int GetVideoLimitOpenNum()
        {
            return javaObject.Call<int>("GetVideoLimitOpenNum");
        }

        private void OnAdsStatusChanged(string json)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.Log("OnAdsStatusChanged : " + json);
            }
            var result = json.FromJson<AdsStatusChanged>();

            if (AdsStatusChangeEvent != null)
            {
                if (enableDebug)
                {
                    UnityEngine.Debug.Log("OnAdsStatusChanged : " + result);
                }
                AdsStatusChangeEvent(result);
            }
        }

        private void OnAdsRequestAddGameCoin(string json)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.Log("OnAdsRequestAddGameCoin : " + json);
            }
            var result = json.FromJson<RequestAdsAddGameCoinResult>();

            if (RequestAdsAddGameCoinEvent != null)
            {
                if (enableDebug)
                {
                    UnityEngine.Debug.Log("OnAdsRequestAddGameCoin : " + result);
                }
                RequestAdsAddGameCoinEvent(result);
            }
        }

        private void OnAdsOpenResult(string json)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.Log("OnAdsOpenResult : " + json);
            }
            var result = json.FromJson<AdsOpenResult>();
            if (AdsOpenResultEvent != null)
            {
                if (enableDebug)
                {
                    UnityEngine.Debug.Log("AdsOpenResultEvent : " + result);
                }
                AdsOpenResultEvent(result);
            }
        }

        #endregion Advertisement

        /// <summary>
        /// Chooses the payload shape by attribute count. Null sends only the event ID. Exactly one
        /// entry sends its value as a label and drops its key, so {"level":"3"} becomes label "3".
        /// Any other count, an empty dictionary included, sends the whole dictionary.
        /// </summary>
        public void SendEvent(string eventId, Dictionary<string, string> attributes)
        {
            EventInfo info = new EventInfo();
            //汇总事件:当前仅作为次数统计，无附加参数。
            if (attributes == null)
            {
                info.type = EventInfo.EventInfoType.EventId;
            }
            //只包含一个参数
            else if (attributes.Count == 1)
            {
                info.type = EventInfo.EventInfoType.Label;
                info.eventLabel = attributes.Values.FirstOrDefault();
            }
            //包含多个参数
            else
            {
                info.type = EventInfo.EventInfoType.Attributes;
                info.attributes = attributes;
            }
            info.eventId = eventId;

            string json = info.ToJson();

            if (enableDebug)
            {
                UnityEngine.Debug.Log("SendEvent : " + json);
            }
            SendToJava("SendEvent", json);
        }

        #region Callbacks

        /// <summary>
        /// Runs whichever callback GetPromoteApps last stored; with none stored, the parsed reply
        /// is dropped.
        /// </summary>
        private void OnGetPromoteApps(string json)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.Log("OnGetPromoteApps : " + json);
            }
            var result = json.FromJson<PromoteAppInfo>();
            if (pendingGetPromoteAppsCallback != null)
            {
                pendingGetPromoteAppsCallback(result);
            }
        }

        private void OnUserExchangeCode(string json)
        {
            var result = json.FromJson<ExchangeCodeResult>();
        }

        private void OnLaunchGoodsPay(string json)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.LogFormat("OnPay, json={0}", json);
            }
            var payInfo = json.FromJson<GoodsPayInfo>();
            // Only PaySuccess counts as success; cancel, error, invalid token and busy results all
            // go to OnPurchaseFailed.
            if (payInfo.result == GoodsPayInfo.PayResult.PaySuccess)
            {
                listener.OnPurchaseSucceeded(pendingProduct);
            }
            else
            {
                var errorMsg = payInfo.errorMsg;
                if (string.IsNullOrEmpty(errorMsg))
                {
                    // A fixed fallback text replaces an empty or missing error message.
                    errorMsg = "支付失败";
                }
                listener.OnPurchaseFailed(pendingProduct, errorMsg);
            }
            // Cleared after every reply, so the next Purchase starts without the pending warning.
            pendingProduct = null;
        }

        private void OnGameExit(string json)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.Log("==> OnGameExit " + json);
            }
            // The args string is parsed as a bare boolean: true reports the exit to the listener,
            // and false shows the game's own exit prompt.
            bool exit = json.FromJson<bool>();
            if (exit)
            {
                listener.OnGameExit(exit);
            }
            else
            {
                listener.OnShowGameExit();
            }
        }

        #endregion Callbacks

        // Send a message to java
        protected void SendToJava(string methodName, params object[] args)
        {
            // The try covers only posting the runnable; an exception thrown later by
            // javaObject.Call on the UI thread is not caught here.
            try
            {
                // Because android java object must be invoked in the main thread, we use
                // an android runnable to call it
                mainActivity.Call("runOnUiThread", new UnityEngine.AndroidJavaRunnable(() =>
                {
                    // Use main thread
                    javaObject.Call(methodName, args);
                }));
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        }

        // Dispatch java message
        protected void NotifyCallback(string json)
        {
            var message = json.FromJson<JavaMessage>();
            System.Action<string> callback;
            // Unknown method names are dropped, with a warning only when debugging.
            if (messageHandlers.TryGetValue(message.method, out callback))
            {
                callback(message.args);
            }
            else
            {
                if (enableDebug)
                {
                    UnityEngine.Debug.LogWarningFormat("Unhandled message, method={0}, args={1}",
                        message.method, message.args);
                }
            }
        }
    }

    public class GoodsRequestInfo
    {
        /// <summary>
        /// DoPurchase sets four of these fields; payType and userdata keep their defaults of 0 and
        /// null.
        /// </summary>
        public int productId;
        public string productName;
        public int payType;
        public string productDesc;
        public int productPrice;
        public string userdata;
    }

    public class GoodsPayInfo
    {
        public enum PayResult
        {
            /// <summary>
            /// PaySuccess is 0; the members after it take 1 to 4 in order.
            /// </summary>
            PaySuccess = 0,
            PayCancel,
            PayError,
            LoginTokenInvalid,
            Busy
        }

        public PayResult result;
        public string extendInfo;
        public string errorMsg;
    }

    public class ExchangeCodeResult
    {
        public string price;
        public string message;
        public string state;
    }

    public class AdsStatusChanged
    {
        public int adID;
        public int result;
        public int status;
    }

    public class AdsOpenResult
    {
        public int adID;
        public int result;
        public int status;
    }

    public class RequestAdsAddGameCoinResult
    {
        public int adID;
        public int result;
        public int num;
        public string reason;
    }

    public class EventInfo
    {
        public enum EventInfoType
        {
            EventId = 0x01,
            Label = 0x02,
            Attributes = 0x03
        }

        public EventInfoType type;
        public string eventId;
        public string eventLabel;
        /// <summary>
        /// Filled only for the Attributes type; a Label event carries eventLabel instead.
        /// </summary>
        public Dictionary<string, string> attributes;
    }

    public class AppInfo
    {
        public string id;
        public string icon;
        public string image;
        public string open;
        public string url;
    }

    public class PromoteAppInfo
    {
        public List<AppInfo> appInfoList;
    }
}
