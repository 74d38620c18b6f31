/*
 * Dispatches server messages received over Lidgren to C# events the game subscribes to, through a
 * single shared instance. On construction it creates a NetworkMessageHandlers table and maps each
 * numeric message type to a private handler. Each handler reads the reply fields from the
 * NetIncomingMessage in a fixed order, then raises the matching event if anyone subscribed. Push
 * handlers read nothing: they pass the message on as a NetBuffer for subscribers to decode, for
 * example with the Deserialize methods of the message types. Public Raise methods fire the same
 * events without an incoming message.
 */
using System;
using Lidgren.Network;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// Reached only through Instance. Subscribers attach to the events below and receive decoded
    /// results.
    /// </summary>
    public class ClientNetworkService
    {
        /// <summary>
        /// Private so the only instance is the one built lazily by Nested. The handler table is
        /// created and filled here.
        /// </summary>
        private ClientNetworkService()
        {
            // The table must exist before RegisterHandlers runs, because every RegisterHandler
            // call adds to it.
            handlers = new NetworkMessageHandlers();
            RegisterHandlers();
        }

        //
        // Events
        //
        #region Events

        public event Action<AccountResult> ReplyCreateAccountEvent;
        /// <summary>
        /// Receives the login result and the LoginReplyMessage read after it from the same message.
        /// </summary>
        public event Action<LoginResult, LoginReplyMessage> ReplyLoginEvent;
        public event Action<LoginResult> ReplyLogoutEvent;
        public event Action<LoginResult> ReplyReconnectEvent;
        public event Action<int> ReplyGetServerVersionEvent;
        public event Action<AccountResult> ReplySetUsernameEvent;
        public event Action<AccountResult> ReplySetUserIconEvent;
        public event Action<GameStateResult> ReplySetPlayerLevelEvent;
        public event Action<AccountResult> ReplySetDeviceTokenEvent;
        public event Action<AccountResult> ReplySetPlatformInfoEvent;

        /// <summary>
        /// Push events hand over the raw buffer with its read position untouched. The subscriber
        /// must read the payload in the order the server wrote it. With several subscribers, only
        /// the first starts at the beginning of the payload, because the reads share one buffer.
        /// </summary>
        public event Action<NetBuffer> PushAccountDataEvent;
        public event Action<NetBuffer> PushGameStateDataEvent;

        public event Action<NetBuffer> PushMailboxDataEvent;
        public event Action<NetBuffer> PushSocialDataEvent;
        public event Action<SystemEventMessage> PushSystemEventEvent;

        public event Action<MailResult, int> ReplyReadMailEvent;
        public event Action<ServiceMailResult> ReplySendServiceMailEvent;

        public event Action<CloudStorageResult, CloudDocumentPackage> ReplyDownloadCloudDocumentEvent;
        public event Action<CloudStorageResult> ReplyUploadCloudDocumentEvent;
        public event Action<CloudStorageResult> ReplySyncCloudDocumentEvent;

        #endregion

        #region Register Builtin Message Handlers
        /// <summary>
        /// Binds each message type code to one handler. The codes are fixed numbers shared with the
        /// sender, so changing one here breaks dispatch of that message.
        /// </summary>
        void RegisterHandlers()
        {
            // Each literal fits the ushort that RegisterHandler takes, since every code here is
            // below 65536.
            RegisterHandler(39017, ReplyCreateAccount);
            RegisterHandler(60295, ReplyLogin);
            RegisterHandler(46145, ReplyLogout);
            RegisterHandler(55608, ReplyReconnect);
            RegisterHandler(23190, ReplyGetServerVersion);
            RegisterHandler(38905, ReplySetUsername);
            RegisterHandler(17426, ReplySetUserIcon);
            RegisterHandler(55331, ReplySetPlayerLevel);
            RegisterHandler(49423, ReplySetDeviceToken);
            RegisterHandler(6290, ReplySetPlatformInfo);

            // The push handlers registered from here on forward data pushed by the server rather
            // than replies to a request.
            RegisterHandler(47000, PushAccountData);
            RegisterHandler(29861, PushGameStateData);

            RegisterHandler(18766, PushMailboxData);
            RegisterHandler(18156, PushSocialData);
            RegisterHandler(58754, PushSystemEvent);

            RegisterHandler(55693, ReplyReadMail);
            RegisterHandler(8785, ReplySendServiceMail);

            RegisterHandler(1391, ReplyDownloadCloudDocument);
            RegisterHandler(50946, ReplyUploadCloudDocument);
            RegisterHandler(15988, ReplySyncCloudDocument);
        }

        /// <summary>
        /// Reads a 32-bit integer and casts it to AccountResult. The cast does not check that the
        /// value names a defined member.
        /// </summary>
        void ReplyCreateAccount(NetIncomingMessage im)
        {
            AccountResult result = (AccountResult)im.ReadInt32();

            // The check skips the call when no one subscribes. The message is read either way, so
            // its position still advances.
            if (ReplyCreateAccountEvent != null)
            {
                ReplyCreateAccountEvent(result);
            }
        }

        /// <summary>
        /// Reads the result first and then the reply object. Both are read whatever the result is,
        /// so the sender must always include the object.
        /// </summary>
        void ReplyLogin(NetIncomingMessage im)
        {
            LoginResult result = (LoginResult)im.ReadInt32();
            LoginReplyMessage reply = (LoginReplyMessage)im.ReadObject(typeof(LoginReplyMessage));

            if (ReplyLoginEvent != null)
            {
                ReplyLoginEvent(result, reply);
            }
        }

        void ReplyLogout(NetIncomingMessage im)
        {
            LoginResult result = (LoginResult)im.ReadInt32();

            if (ReplyLogoutEvent != null)
            {
                ReplyLogoutEvent(result);
            }
        }

        void ReplyReconnect(NetIncomingMessage im)
        {
            LoginResult result = (LoginResult)im.ReadInt32();

            if (ReplyReconnectEvent != null)
            {
                ReplyReconnectEvent(result);
            }
        }

        /// <summary>
        /// Forwards the raw 32-bit version number unchanged.
        /// </summary>
        void ReplyGetServerVersion(NetIncomingMessage im)
        {
            int versionCode = im.ReadInt32();

            if (ReplyGetServerVersionEvent != null)
            {
                ReplyGetServerVersionEvent(versionCode);
            }
        }

        void ReplySetUsername(NetIncomingMessage im)
        {
            AccountResult result = (AccountResult)im.ReadInt32();

            if (ReplySetUsernameEvent != null)
            {
                ReplySetUsernameEvent(result);
            }
        }

        void ReplySetUserIcon(NetIncomingMessage im)
        {
            AccountResult result = (AccountResult)im.ReadInt32();

            if (ReplySetUserIconEvent != null)
            {
                ReplySetUserIconEvent(result);
            }
        }

        void ReplySetPlayerLevel(NetIncomingMessage im)
        {
            GameStateResult result = (GameStateResult)im.ReadInt32();

            if (ReplySetPlayerLevelEvent != null)
            {
                ReplySetPlayerLevelEvent(result);
            }
        }

        void ReplySetDeviceToken(NetIncomingMessage im)
        {
            AccountResult result = (AccountResult)im.ReadInt32();

            if (ReplySetDeviceTokenEvent != null)
            {
                ReplySetDeviceTokenEvent(result);
            }
        }

        void ReplySetPlatformInfo(NetIncomingMessage im)
        {
            AccountResult result = (AccountResult)im.ReadInt32();

            if (ReplySetPlatformInfoEvent != null)
            {
                ReplySetPlatformInfoEvent(result);
            }
        }

        /// <summary>
        /// The incoming message is passed as its NetBuffer base without copying, so subscribers
        /// read directly from the received message.
        /// </summary>
        void PushAccountData(NetIncomingMessage im)
        {
            NetBuffer buffer = im;

            if (PushAccountDataEvent != null)
            {
                PushAccountDataEvent(buffer);
            }
        }

        void PushGameStateData(NetIncomingMessage im)
        {
            NetBuffer buffer = im;

            if (PushGameStateDataEvent != null)
            {
                PushGameStateDataEvent(buffer);
            }
        }

        void PushMailboxData(NetIncomingMessage im)
        {
            NetBuffer buffer = im;

            if (PushMailboxDataEvent != null)
            {
                PushMailboxDataEvent(buffer);
            }
        }

        void PushSocialData(NetIncomingMessage im)
        {
            NetBuffer buffer = im;

            if (PushSocialDataEvent != null)
            {
                PushSocialDataEvent(buffer);
            }
        }

        /// <summary>
        /// Unlike the other push handlers, this one decodes the payload itself with ReadObject
        /// before raising the event.
        /// </summary>
        void PushSystemEvent(NetIncomingMessage im)
        {
            SystemEventMessage msg = (SystemEventMessage)im.ReadObject(typeof(SystemEventMessage));

            if (PushSystemEventEvent != null)
            {
                PushSystemEventEvent(msg);
            }
        }

        /// <summary>
        /// Reads the result and then the mail ID, both 32-bit, in that order.
        /// </summary>
        void ReplyReadMail(NetIncomingMessage im)
        {
            MailResult result = (MailResult)im.ReadInt32();
            int mailID = im.ReadInt32();

            if (ReplyReadMailEvent != null)
            {
                ReplyReadMailEvent(result, mailID);
            }
        }

        void ReplySendServiceMail(NetIncomingMessage im)
        {
            ServiceMailResult result = (ServiceMailResult)im.ReadInt32();

            if (ReplySendServiceMailEvent != null)
            {
                ReplySendServiceMailEvent(result);
            }
        }

        /// <summary>
        /// Reads the result and then a CloudDocumentPackage. Both are read whatever the result is,
        /// so the sender must always include the package.
        /// </summary>
        void ReplyDownloadCloudDocument(NetIncomingMessage im)
        {
            CloudStorageResult result = (CloudStorageResult)im.ReadInt32();
            CloudDocumentPackage package = (CloudDocumentPackage)im.ReadObject(typeof(CloudDocumentPackage));

            if (ReplyDownloadCloudDocumentEvent != null)
            {
                ReplyDownloadCloudDocumentEvent(result, package);
            }
        }

        void ReplyUploadCloudDocument(NetIncomingMessage im)
        {
            CloudStorageResult result = (CloudStorageResult)im.ReadInt32();

            if (ReplyUploadCloudDocumentEvent != null)
            {
                ReplyUploadCloudDocumentEvent(result);
            }
        }

        void ReplySyncCloudDocument(NetIncomingMessage im)
        {
            CloudStorageResult result = (CloudStorageResult)im.ReadInt32();

            if (ReplySyncCloudDocumentEvent != null)
            {
                ReplySyncCloudDocumentEvent(result);
            }
        }
        #endregion

        #region RaiseEvent
        /// <summary>
        /// Lets code that has no incoming message deliver the same notifications that the network
        /// handlers raise, with identical arguments and null checks.
        /// </summary>
        public void RaiseReplyCreateAccountEvent(AccountResult result)
        {
            if (ReplyCreateAccountEvent != null)
            {
                ReplyCreateAccountEvent(result);
            }
        }

        public void RaiseReplyLoginEvent(LoginResult result, LoginReplyMessage reply)
        {
            if (ReplyLoginEvent != null)
            {
                ReplyLoginEvent(result, reply);
            }
        }

        public void RaiseReplyLogoutEvent(LoginResult result)
        {
            if (ReplyLogoutEvent != null)
            {
                ReplyLogoutEvent(result);
            }
        }

        public void RaiseReplyReconnectEvent(LoginResult result)
        {
            if (ReplyReconnectEvent != null)
            {
                ReplyReconnectEvent(result);
            }
        }

        public void RaiseReplyGetServerVersionEvent(int versionCode)
        {
            if (ReplyGetServerVersionEvent != null)
            {
                ReplyGetServerVersionEvent(versionCode);
            }
        }

        public void RaiseReplySetUsernameEvent(AccountResult result)
        {
            if (ReplySetUsernameEvent != null)
            {
                ReplySetUsernameEvent(result);
            }
        }

        public void RaiseReplySetUserIconEvent(AccountResult result)
        {
            if (ReplySetUserIconEvent != null)
            {
                ReplySetUserIconEvent(result);
            }
        }

        public void RaiseReplySetPlayerLevelEvent(GameStateResult result)
        {
            if (ReplySetPlayerLevelEvent != null)
            {
                ReplySetPlayerLevelEvent(result);
            }
        }

        public void RaiseReplySetDeviceTokenEvent(AccountResult result)
        {
            if (ReplySetDeviceTokenEvent != null)
            {
                ReplySetDeviceTokenEvent(result);
            }
        }

        public void RaiseReplySetPlatformInfoEvent(AccountResult result)
        {
            if (ReplySetPlatformInfoEvent != null)
            {
                ReplySetPlatformInfoEvent(result);
            }
        }

        /// <summary>
        /// The buffer passed here is handed on unchanged, and subscribers read from its current
        /// position.
        /// </summary>
        public void RaisePushAccountDataEvent(NetBuffer buffer)
        {
            if (PushAccountDataEvent != null)
            {
                PushAccountDataEvent(buffer);
            }
        }

        public void RaisePushGameStateDataEvent(NetBuffer buffer)
        {
            if (PushGameStateDataEvent != null)
            {
                PushGameStateDataEvent(buffer);
            }
        }

        public void RaisePushMailboxDataEvent(NetBuffer buffer)
        {
            if (PushMailboxDataEvent != null)
            {
                PushMailboxDataEvent(buffer);
            }
        }

        public void RaisePushSocialDataEvent(NetBuffer buffer)
        {
            if (PushSocialDataEvent != null)
            {
                PushSocialDataEvent(buffer);
            }
        }

        public void RaisePushSystemEventEvent(SystemEventMessage msg)
        {
            if (PushSystemEventEvent != null)
            {
                PushSystemEventEvent(msg);
            }
        }

        public void RaiseReplyReadMailEvent(MailResult result, int mailID)
        {
            if (ReplyReadMailEvent != null)
            {
                ReplyReadMailEvent(result, mailID);
            }
        }

        public void RaiseReplySendServiceMailEvent(ServiceMailResult result)
        {
            if (ReplySendServiceMailEvent != null)
            {
                ReplySendServiceMailEvent(result);
            }
        }

        public void RaiseReplyDownloadCloudDocumentEvent(CloudStorageResult result, CloudDocumentPackage package)
        {
            if (ReplyDownloadCloudDocumentEvent != null)
            {
                ReplyDownloadCloudDocumentEvent(result, package);
            }
        }

        public void RaiseReplyUploadCloudDocumentEvent(CloudStorageResult result)
        {
            if (ReplyUploadCloudDocumentEvent != null)
            {
                ReplyUploadCloudDocumentEvent(result);
            }
        }

        public void RaiseReplySyncCloudDocumentEvent(CloudStorageResult result)
        {
            if (ReplySyncCloudDocumentEvent != null)
            {
                ReplySyncCloudDocumentEvent(result);
            }
        }
        #endregion

        //
        // Fields
        //
        #region Fields
        internal NetworkMessageHandlers handlers;

        /// <summary>
        /// Only stored and returned through ServerService. No method in this class calls it.
        /// </summary>
        private IServerNetworkService serverService;

        /// <summary>
        /// GetCurrentMethod runs inside the static initializer of ClientNetworkService, so the
        /// logger is tagged with that type.
        /// </summary>
        private static readonly ILogger logger = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        //
        // Properties
        //
        #region Properties
        public IServerNetworkService ServerService
        {
            get
            {
                return serverService;
            }
            set
            {
                serverService = value;
            }
        }

        /// <summary>
        /// Returns the instance created on first access to Nested. Every caller shares one handler
        /// table and one set of event subscriptions.
        /// </summary>
        public static ClientNetworkService Instance
        {
            get
            {
                return Nested.instance;
            }
        }

        /// <summary>
        /// Holds the instance in a nested type, so it is created when Instance is first read rather
        /// than when ClientNetworkService is first touched.
        /// </summary>
        class Nested
        {
            /// <summary>
            /// An explicit static constructor tells the runtime not to run the field initializer
            /// early, keeping creation tied to the first access.
            /// </summary>
            static Nested() { }
            internal static readonly ClientNetworkService instance = new ClientNetworkService();
        }
        #endregion

        //
        // Methods
        //
        #region Handlers
        private void RegisterHandler(ushort msgType, NetworkMessageDelegate handler)
        {
            // Registration goes through the table built in the constructor. What happens on a
            // repeated code is up to NetworkMessageHandlers.
            handlers.RegisterHandler(msgType, handler);
        }
        #endregion
    }
}
