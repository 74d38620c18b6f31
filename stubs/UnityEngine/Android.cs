// Stand-in for Unity's Android bridge (AndroidJNI, AndroidJavaClass, AndroidJavaObject,
// AndroidJavaRunnable) and for the phone behind it: the Java classes the game reaches are plain C#
// objects here; they record what they are sent and answer the way the Java side does, by
// UnitySendMessage to a GameObject's method on the next frame. Billing answers unpaid.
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

            public void OpenAds(string adPositionName) { Record("OpenAds", adPositionName); }

            public void LaunchGoodsPay(string requestJson)
            {
                Record("LaunchGoodsPay", requestJson);
                Notify("OnLaunchGoodsPay", BillingPays ? "{\"result\":0}" : "{\"result\":1,\"errorMsg\":\"用户取消支付\"}");
            }
        }
    }
}
