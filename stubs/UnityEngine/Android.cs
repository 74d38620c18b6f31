// Stand-in for Unity's Android bridge (AndroidJNI, AndroidJavaClass, AndroidJavaObject,
// AndroidJavaRunnable) and for the phone behind it: the Java classes the game reaches are plain C#
// objects here; they record what they are sent and answer the way the Java side does, by
// UnitySendMessage to a GameObject's method on the next frame. Billing answers unpaid; every ad is
// ready and plays to its end; queries get plain answers (no promoted apps, no exit dialog).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal object target;

        internal AndroidJavaObject(object target) { this.target = target; }

        object Invoke(object self, Type type, string methodName, object[] args)
        {
            var method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
            if (method == null) throw new MissingMethodException(type.Name, methodName);
            return method.Invoke(self, args);
        }

        static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value);
            return (T)value;
        }

        public void Call(string methodName, params object[] args) { Invoke(target, target.GetType(), methodName, args); }

        public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(target, target.GetType(), methodName, args)); }

        public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(null, (Type)target, methodName, args)); }

        public T GetStatic<T>(string fieldName) { return Wrap<T>(((Type)target).GetField(fieldName).GetValue(null)); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>
        {
            { "com.unity3d.player.UnityPlayer", typeof(AndroidPhone.UnityPlayer) },
            { "com.welsato.rollball.wb.WBServiceProvider", typeof(AndroidPhone.ServiceProvider) },
        };

        public AndroidJavaClass(string className) : base(classes[className]) { }
    }

    /// <summary>The phone's side of the bridge.</summary>
    public static class AndroidPhone
    {
        /// <summary>Every call the game sent to the phone, as "Method(args)".</summary>
        public static readonly List<string> Sent = new List<string>();

        /// <summary>Whether the billing service pays. It stays false unless a test sets it.</summary>
        public static bool BillingPays { get; set; }

        static void UnitySendMessage(string objectName, string methodName, string message)
        {
            Runtime.Post(() =>
            {
                var go = GameObject.Find(objectName);
                if (go != null) go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
            });
        }

        static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        static void Notify(string method, string args)
        {
            UnitySendMessage("WBServiceProvider", "NotifyCallback", "{\"method\":" + Quote(method) + ",\"args\":" + Quote(args) + "}");
        }

        public class UnityPlayer
        {
            public static readonly Activity currentActivity = new Activity();
        }

        public class Activity
        {
            public void runOnUiThread(AndroidJavaRunnable runnable) { runnable(); }
        }

        public class ServiceProvider
        {
            static readonly ServiceProvider instance = new ServiceProvider();

            public static ServiceProvider GetInstance() { return instance; }

            static void Record(string method, params object[] args)
            {
                Sent.Add(method + "(" + string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a))) + ")");
            }

            #region Ads
            /// <summary>Every ad is ready and plays to its end; a banner stays until CloseAds.</summary>
            public void OpenAds(string adPositionName)
            {
                Record("OpenAds", adPositionName);
                Notify("OnAdsOpenResult", "{\"adID\":0,\"result\":0,\"status\":0}");
            }

            public void CloseAds(string adPositionName) { Record("CloseAds", adPositionName); }

            public bool CheckAdIsReady(string adPositionName) { Record("CheckAdIsReady", adPositionName); return true; }

            /// <summary>Videos the phone allows a day.</summary>
            public int GetVideoLimitOpenNum() { Record("GetVideoLimitOpenNum"); return 10; }
            #endregion

            #region Billing
            public void LaunchGoodsPay(string requestJson)
            {
                Record("LaunchGoodsPay", requestJson);
                Notify("OnLaunchGoodsPay", BillingPays ? "{\"result\":0}" : "{\"result\":1,\"errorMsg\":\"用户取消支付\"}");
            }

            public int GetPaymentButtonType(int payID) { Record("GetPaymentButtonType", payID); return 0; }
            #endregion

            #region Analytics, promotion, community
            public void SendEvent(string eventJson) { Record("SendEvent", eventJson); }

            /// <summary>The phone has no apps to promote.</summary>
            public void GetPromoteApps()
            {
                Record("GetPromoteApps");
                Notify("OnGetPromoteApps", "{\"appInfoList\":[]}");
            }

            public void ClickPromoteApp(string itemID) { Record("ClickPromoteApp", itemID); }

            public void ShowPromoteApp(string itemID) { Record("ShowPromoteApp", itemID); }

            /// <summary>No exchange code is valid here.</summary>
            public void UserExchangeCode(string code)
            {
                Record("UserExchangeCode", code);
                Notify("OnUserExchangeCode", "{\"price\":\"0\",\"message\":\"兑换码无效\",\"state\":\"1\"}");
            }

            public void OpenActivityPage() { Record("OpenActivityPage"); }

            public void OpenNoticePage() { Record("OpenNoticePage"); }

            public void OpenRank() { Record("OpenRank"); }

            public void OpenUserLisence() { Record("OpenUserLisence"); }

            public int GetMarketType() { Record("GetMarketType"); return 0; }

            public int GetGiftControl(int ctrl) { Record("GetGiftControl", ctrl); return 0; }

            public bool IsMoreGame() { Record("IsMoreGame"); return false; }

            public void OpenMoreGame() { Record("OpenMoreGame"); }
            #endregion

            #region Exit
            /// <summary>The phone has no exit dialog of its own, so the game shows its own box.</summary>
            public bool IsExitGame() { Record("IsExitGame"); return false; }

            /// <summary>Without a dialog the phone does not exit; it answers false and the game asks.</summary>
            public void ExitGame()
            {
                Record("ExitGame");
                Notify("OnGameExit", "false");
            }

            /// <summary>Ends the app as the phone's system exit does.</summary>
            public void SystemExitGame()
            {
                Record("SystemExitGame");
                Application.Quit();
            }
            #endregion
        }
    }
}
