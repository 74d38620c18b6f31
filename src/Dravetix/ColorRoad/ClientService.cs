/*
 * Decodes server messages into typed C# events for the rest of the client. The private constructor
 * builds a NetworkMessageHandlers table and registers one private decoder per NetMessageType. Each
 * decoder reads its fields from the NetIncomingMessage in wire order, then raises the matching
 * event if anyone has subscribed. The public Raise methods fire the same events from values the
 * caller already holds, so subscribers get the same signal whichever path produced it. One shared
 * instance is reached through Instance, and ServerService holds the outbound side, which
 * RemoteServer.Init assigns.
 */
using System;
using System.Reflection;
using Lidgren.Network;

namespace Dravetix.ColorRoad
{
    public class ClientService
    {
        #region Inner Fields

        /// <summary>
        /// 日志器
        /// </summary>
        private static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Outbound request interface, exposed only through ServerService; this class never calls
        /// it itself and it stays null until something assigns the property.
        /// </summary>
        private IServerService serverService;

        /// <summary>
        /// Maps message-type codes to decoders and is filled once in the constructor; it is
        /// internal, so other code in the assembly can reach the table.
        /// </summary>
        internal NetworkMessageHandlers handlers;

        #endregion

        #region External Fields

        /// <summary>
        /// Every event below is raised from two places: its private decoder and its public Raise
        /// method. Parameter order follows the order the decoder reads the fields; for example,
        /// ReplyClaimNormalRewardEvent gets the count before the result.
        /// </summary>
        public event Action<ServerError> NotifyErrorEvent;
        public event Action<AccountResult, string> ReplyCreateAccountEvent;
        public event Action<LoginResult, string> ReplyLoginEvent;
        public event Action<LoginResult> ReplyLogoutEvent;
        public event Action<AccountResult> ReplySetUsernameEvent;
        public event Action<AccountResult> ReplySetUserIconEvent;
        /// <summary>
        /// The three Push events hand over the message itself rather than decoded fields, so their
        /// subscribers define and read the payload layout.
        /// </summary>
        public event Action<NetBuffer> PushPlayerDataEvent;
        public event Action<NetBuffer> PushInventoryDataEvent;
        public event Action<NetBuffer> PushStateDataEvent;
        public event Action<SettlementResult> ReplyGameOverSettlementEvent;
        public event Action<InventoryResult> ReplyUnlockItemsEvent;
        public event Action<SelectionResult> ReplySelectPlayerAvatarEvent;
        public event Action<int, InventoryResult> ReplyClaimNormalRewardEvent;
        public event Action<MissionResult, int> ReplySetTutorialStateEvent;
        public event Action<int> ReplyGetTutorialStateEvent;
        public event Action<MissionResult, uint> ReplySetTutorialFlagEvent;
        public event Action<uint> ReplyGetTutorialFlagEvent;
        public event Action<SelectionResult, string> ReplyChangePlayerFlagEvent;
        public event Action<SettlementResult, int> ReplySoloGameOverSettlementEvent;
        public event Action<SettlementResult, int> ReplyBattleRoyaleStatisticEvent;
        public event Action<DailyRewardResult, RewardReplyMessage> ReplyClaimDailyRewardEvent;
        public event Action<InventoryResult> ReplyClaimTermlyRewardEvent;
        public event Action<ItemListMessage> ReplyRefreshTermlyStateEvent;
        public event Action<InventoryResult, VirtualHeadData> ReplyRandomVirtualHeadEvent;
        #endregion

        #region Constructors And Destructors

        /// <summary>
        /// Private, so instances come from the Nested holder; the table must be filled here, before
        /// any message can be routed to a decoder.
        /// </summary>
        private ClientService()
        {
            handlers = new NetworkMessageHandlers();
            RegisterHandlers();
        }

        #endregion

        #region Inner Methods

        /// <summary>
        /// Maps each message type to its decoder; the constructor fills the table with it.
        /// </summary>
        private void RegisterHandlers()
        {
            // Each enum value is narrowed to ushort because RegisterHandler keys the table by
            // 16-bit message codes.
            RegisterHandler((ushort)NetMessageType.NotifyError, NotifyError);
            RegisterHandler((ushort)NetMessageType.ReplyCreateAccount, ReplyCreateAccount);
            RegisterHandler((ushort)NetMessageType.ReplyLogin, ReplyLogin);
            RegisterHandler((ushort)NetMessageType.ReplyLogout, ReplyLogout);
            RegisterHandler((ushort)NetMessageType.ReplySetUsername, ReplySetUsername);
            RegisterHandler((ushort)NetMessageType.ReplySetUserIcon, ReplySetUserIcon);
            RegisterHandler((ushort)NetMessageType.PushPlayerData, PushPlayerData);
            RegisterHandler((ushort)NetMessageType.PushInventoryData, PushInventoryData);
            RegisterHandler((ushort)NetMessageType.PushStateData, PushStateData);
            RegisterHandler((ushort)NetMessageType.ReplyGameOverSettlement, ReplyGameOverSettlement);
            RegisterHandler((ushort)NetMessageType.ReplyUnlockItems, ReplyUnlockItems);
            RegisterHandler((ushort)NetMessageType.ReplySelectPlayerAvatar, ReplySelectPlayerAvatar);
            RegisterHandler((ushort)NetMessageType.ReplyClaimNormalReward, ReplyClaimNormalReward);
            RegisterHandler((ushort)NetMessageType.ReplySetTutorialState, ReplySetTutorialState);
            RegisterHandler((ushort)NetMessageType.ReplyGetTutorialState, ReplyGetTutorialState);
            RegisterHandler((ushort)NetMessageType.ReplySetTutorialFlag, ReplySetTutorialFlag);
            RegisterHandler((ushort)NetMessageType.ReplyGetTutorialFlag, ReplyGetTutorialFlag);
            RegisterHandler((ushort)NetMessageType.ReplyChangePlayerFlag, ReplyChangePlayerFlag);
            RegisterHandler((ushort)NetMessageType.ReplySoloGameOverSettlement, ReplySoloGameOverSettlement);
            RegisterHandler((ushort)NetMessageType.ReplyBattleRoyaleStatistic, ReplyBattleRoyaleStatistic);
            RegisterHandler((ushort)NetMessageType.ReplyClaimDailyReward, ReplyClaimDailyReward);
            RegisterHandler((ushort)NetMessageType.ReplyClaimTermlyReward, ReplyClaimTermlyReward);
            RegisterHandler((ushort)NetMessageType.ReplyRefreshTermlyState, ReplyRefreshTermlyState);
            RegisterHandler((ushort)NetMessageType.ReplyRandomVirtualHead, ReplyRandomVirtualHead);
        }

        /// <summary>
        /// Wire layout: one Int32 error code cast to ServerError with no range check, so an unknown
        /// code still reaches subscribers as an unnamed enum value.
        /// </summary>
        private void NotifyError(NetIncomingMessage im)
        {
            var error = (ServerError)im.ReadInt32();

            // The field is read before the subscriber check, so the message is consumed the same
            // way whether or not anyone listens; every decoder below follows this order.
            if (NotifyErrorEvent != null)
            {
                NotifyErrorEvent(error);
            }
        }

        /// <summary>
        /// Wire layout: an Int32 AccountResult, then a string uid. The reads must stay in this
        /// order to match the sender.
        /// </summary>
        private void ReplyCreateAccount(NetIncomingMessage im)
        {
            var result = (AccountResult)im.ReadInt32();
            var uid = im.ReadString();

            if (ReplyCreateAccountEvent != null)
            {
                ReplyCreateAccountEvent(result, uid);
            }
        }

        /// <summary>
        /// Wire layout: an Int32 LoginResult, then the session id string. Both are forwarded to
        /// ReplyLoginEvent unchanged.
        /// </summary>
        private void ReplyLogin(NetIncomingMessage im)
        {
            var result = (LoginResult)im.ReadInt32();
            var sessionId = im.ReadString();

            if (ReplyLoginEvent != null)
            {
                ReplyLoginEvent(result, sessionId);
            }
        }

        /// <summary>
        /// Wire layout: a single Int32 read as LoginResult.
        /// </summary>
        private void ReplyLogout(NetIncomingMessage im)
        {
            var result = (LoginResult)im.ReadInt32();

            if (ReplyLogoutEvent != null)
            {
                ReplyLogoutEvent(result);
            }
        }

        /// <summary>
        /// ReplySetUsername and ReplySetUserIcon share a layout of one Int32 AccountResult and
        /// differ only in the event they raise.
        /// </summary>
        private void ReplySetUsername(NetIncomingMessage im)
        {
            var result = (AccountResult)im.ReadInt32();

            if (ReplySetUsernameEvent != null)
            {
                ReplySetUsernameEvent(result);
            }
        }

        private void ReplySetUserIcon(NetIncomingMessage im)
        {
            var result = (AccountResult)im.ReadInt32();

            if (ReplySetUserIconEvent != null)
            {
                ReplySetUserIconEvent(result);
            }
        }

        /// <summary>
        /// The message is converted to its NetBuffer base type, not copied, so subscribers read the
        /// same object from its current read position. PushInventoryData and PushStateData work the
        /// same way.
        /// </summary>
        private void PushPlayerData(NetIncomingMessage im)
        {
            NetBuffer buffer = im;

            if (PushPlayerDataEvent != null)
            {
                PushPlayerDataEvent(buffer);
            }
        }

        private void PushInventoryData(NetIncomingMessage im)
        {
            NetBuffer buffer = im;

            if (PushInventoryDataEvent != null)
            {
                PushInventoryDataEvent(buffer);
            }
        }

        private void PushStateData(NetIncomingMessage im)
        {
            NetBuffer buffer = im;

            if (PushStateDataEvent != null)
            {
                PushStateDataEvent(buffer);
            }
        }

        /// <summary>
        /// Wire layout: a single Int32 cast to SettlementResult.
        /// </summary>
        private void ReplyGameOverSettlement(NetIncomingMessage im)
        {
            var result = (SettlementResult)im.ReadInt32();

            if (ReplyGameOverSettlementEvent != null)
            {
                ReplyGameOverSettlementEvent(result);
            }
        }

        /// <summary>
        /// Wire layout: a single Int32 cast to InventoryResult.
        /// </summary>
        private void ReplyUnlockItems(NetIncomingMessage im)
        {
            var result = (InventoryResult)im.ReadInt32();

            if (ReplyUnlockItemsEvent != null)
            {
                ReplyUnlockItemsEvent(result);
            }
        }

        /// <summary>
        /// Wire layout: a single Int32 cast to SelectionResult.
        /// </summary>
        private void ReplySelectPlayerAvatar(NetIncomingMessage im)
        {
            var result = (SelectionResult)im.ReadInt32();

            if (ReplySelectPlayerAvatarEvent != null)
            {
                ReplySelectPlayerAvatarEvent(result);
            }
        }

        /// <summary>
        /// Unlike the other replies, the count is the first Int32 and the result the second.
        /// Because both are Int32, swapping the reads raises no error; with a count of 3 and a
        /// result of 0 on the wire, it would yield result 3 and count 0.
        /// </summary>
        private void ReplyClaimNormalReward(NetIncomingMessage im)
        {
            var count = im.ReadInt32();
            var result = (InventoryResult)im.ReadInt32();

            if (ReplyClaimNormalRewardEvent != null)
            {
                ReplyClaimNormalRewardEvent(count, result);
            }
        }

        /// <summary>
        /// Wire layout: an Int32 MissionResult, then the Int32 state value.
        /// </summary>
        private void ReplySetTutorialState(NetIncomingMessage im)
        {
            var result = (MissionResult)im.ReadInt32();
            var state = im.ReadInt32();

            if (ReplySetTutorialStateEvent != null)
            {
                ReplySetTutorialStateEvent(result, state);
            }
        }

        /// <summary>
        /// Wire layout: only the Int32 state, with no result code.
        /// </summary>
        private void ReplyGetTutorialState(NetIncomingMessage im)
        {
            var state = im.ReadInt32();

            if (ReplyGetTutorialStateEvent != null)
            {
                ReplyGetTutorialStateEvent(state);
            }
        }

        /// <summary>
        /// Wire layout: an Int32 MissionResult, then the flag read as UInt32, so all 32 bits arrive
        /// unsigned; for example, 0x80000000 comes through as 2147483648 rather than a negative
        /// number.
        /// </summary>
        private void ReplySetTutorialFlag(NetIncomingMessage im)
        {
            var result = (MissionResult)im.ReadInt32();
            var flag = im.ReadUInt32();

            if (ReplySetTutorialFlagEvent != null)
            {
                ReplySetTutorialFlagEvent(result, flag);
            }
        }

        /// <summary>
        /// Wire layout: only the UInt32 flag, with no result code.
        /// </summary>
        private void ReplyGetTutorialFlag(NetIncomingMessage im)
        {
            var flag = im.ReadUInt32();

            if (ReplyGetTutorialFlagEvent != null)
            {
                ReplyGetTutorialFlagEvent(flag);
            }
        }

        /// <summary>
        /// Wire layout: an Int32 SelectionResult, then the flag name as a string.
        /// </summary>
        private void ReplyChangePlayerFlag(NetIncomingMessage im)
        {
            var result = (SelectionResult)im.ReadInt32();
            var flagName = im.ReadString();

            if (ReplyChangePlayerFlagEvent != null)
            {
                ReplyChangePlayerFlagEvent(result, flagName);
            }
        }

        /// <summary>
        /// Wire layout: an Int32 SettlementResult, then an Int32 progress id.
        /// </summary>
        private void ReplySoloGameOverSettlement(NetIncomingMessage im)
        {
            var result = (SettlementResult)im.ReadInt32();
            var progressID = im.ReadInt32();

            if (ReplySoloGameOverSettlementEvent != null)
            {
                ReplySoloGameOverSettlementEvent(result, progressID);
            }
        }

        /// <summary>
        /// Wire layout: an Int32 SettlementResult, then an Int32 rank id, the same shape as the
        /// solo settlement reply.
        /// </summary>
        private void ReplyBattleRoyaleStatistic(NetIncomingMessage im)
        {
            var result = (SettlementResult)im.ReadInt32();
            var rankID = im.ReadInt32();

            if (ReplyBattleRoyaleStatisticEvent != null)
            {
                ReplyBattleRoyaleStatisticEvent(result, rankID);
            }
        }

        /// <summary>
        /// Wire layout: an Int32 DailyRewardResult, then an object read with ReadObject. The
        /// explicit cast means an object of another type throws InvalidCastException before any
        /// subscriber runs.
        /// </summary>
        private void ReplyClaimDailyReward(NetIncomingMessage im)
        {
            var result = (DailyRewardResult)im.ReadInt32();
            var message = (RewardReplyMessage)im.ReadObject(typeof(RewardReplyMessage));

            if (ReplyClaimDailyRewardEvent != null)
            {
                ReplyClaimDailyRewardEvent(result, message);
            }
        }

        /// <summary>
        /// Wire layout: a single Int32 cast to InventoryResult.
        /// </summary>
        private void ReplyClaimTermlyReward(NetIncomingMessage im)
        {
            var result = (InventoryResult)im.ReadInt32();

            if (ReplyClaimTermlyRewardEvent != null)
            {
                ReplyClaimTermlyRewardEvent(result);
            }
        }

        /// <summary>
        /// There is no result code here; the whole payload is one ItemListMessage object.
        /// </summary>
        private void ReplyRefreshTermlyState(NetIncomingMessage im)
        {
            var message = (ItemListMessage)im.ReadObject(typeof(ItemListMessage));

            if (ReplyRefreshTermlyStateEvent != null)
            {
                ReplyRefreshTermlyStateEvent(message);
            }
        }

        /// <summary>
        /// Wire layout: an Int32 InventoryResult, then a VirtualHeadData object. The result is read
        /// first, so ReadObject starts right after it.
        /// </summary>
        private void ReplyRandomVirtualHead(NetIncomingMessage im)
        {
            var result = (InventoryResult)im.ReadInt32();
            var message = (VirtualHeadData)im.ReadObject(typeof(VirtualHeadData));

            if (ReplyRandomVirtualHeadEvent != null)
            {
                ReplyRandomVirtualHeadEvent(result, message);
            }
        }

        /// <summary>
        /// The Raise methods fire the same events as the decoders, from values the caller already
        /// has, so code without a NetIncomingMessage can still deliver a reply. Like the decoders,
        /// each does nothing when the event has no subscribers.
        /// </summary>
        public void RaiseNotifyErrorEvent(ServerError error)
        {
            if (NotifyErrorEvent != null)
            {
                NotifyErrorEvent(error);
            }
        }

        /// <summary>
        /// Same arguments, in the same order, as ReplyCreateAccount decodes them: the result, then
        /// the uid string.
        /// </summary>
        public void RaiseReplyCreateAccountEvent(AccountResult result, string uid)
        {
            if (ReplyCreateAccountEvent != null)
            {
                ReplyCreateAccountEvent(result, uid);
            }
        }

        /// <summary>
        /// Equivalent to a decoded ReplyLogin: the result, then the session id.
        /// </summary>
        public void RaiseReplyLoginEvent(LoginResult result, string sessionId)
        {
            if (ReplyLoginEvent != null)
            {
                ReplyLoginEvent(result, sessionId);
            }
        }

        public void RaiseReplyLogoutEvent(LoginResult result)
        {
            if (ReplyLogoutEvent != null)
            {
                ReplyLogoutEvent(result);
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

        /// <summary>
        /// Here the caller owns the buffer, so subscribers start reading wherever its read position
        /// stands when it is passed in.
        /// </summary>
        public void RaisePushPlayerDataEvent(NetBuffer buffer)
        {
            if (PushPlayerDataEvent != null)
            {
                PushPlayerDataEvent(buffer);
            }
        }

        public void RaisePushInventoryDataEvent(NetBuffer buffer)
        {
            if (PushInventoryDataEvent != null)
            {
                PushInventoryDataEvent(buffer);
            }
        }

        public void RaisePushStateDataEvent(NetBuffer buffer)
        {
            if (PushStateDataEvent != null)
            {
                PushStateDataEvent(buffer);
            }
        }

        /// <summary>
        /// Equivalent to a decoded ReplyGameOverSettlement, with no further payload.
        /// </summary>
        public void RaiseReplyGameOverSettlementEvent(SettlementResult result)
        {
            if (ReplyGameOverSettlementEvent != null)
            {
                ReplyGameOverSettlementEvent(result);
            }
        }

        public void RaiseReplyUnlockItemsEvent(InventoryResult result)
        {
            if (ReplyUnlockItemsEvent != null)
            {
                ReplyUnlockItemsEvent(result);
            }
        }

        public void RaiseReplySelectPlayerAvatarEvent(SelectionResult result)
        {
            if (ReplySelectPlayerAvatarEvent != null)
            {
                ReplySelectPlayerAvatarEvent(result);
            }
        }

        /// <summary>
        /// The arguments follow wire order: count first, then result.
        /// </summary>
        public void RaiseReplyClaimNormalRewardEvent(int count, InventoryResult result)
        {
            if (ReplyClaimNormalRewardEvent != null)
            {
                ReplyClaimNormalRewardEvent(count, result);
            }
        }

		/// <summary>
		/// Result first, then state, matching ReplySetTutorialState.
		/// </summary>
		public void RaiseReplySetTutorialStateEvent(MissionResult result, int state)
        {
            if (ReplySetTutorialStateEvent != null)
            {
                ReplySetTutorialStateEvent(result, state);
            }
        }

        public void RaiseReplyGetTutorialStateEvent(int state)
        {
            if (ReplyGetTutorialStateEvent != null)
            {
                ReplyGetTutorialStateEvent(state);
            }
        }

        public void RaiseReplySetTutorialFlagEvent(MissionResult result, uint flag)
        {
            if (ReplySetTutorialFlagEvent != null)
            {
                ReplySetTutorialFlagEvent(result, flag);
            }
        }

        /// <summary>
        /// Carries only the flag, with no result code, matching ReplyGetTutorialFlag.
        /// </summary>
        public void RaiseReplyGetTutorialFlagEvent(uint flag)
        {
            if (ReplyGetTutorialFlagEvent != null)
            {
                ReplyGetTutorialFlagEvent(flag);
            }
        }

        /// <summary>
        /// Result first, then the flag name string, matching ReplyChangePlayerFlag.
        /// </summary>
        public void RaiseReplyChangePlayerFlagEvent(SelectionResult result, string flagName)
        {
            if (ReplyChangePlayerFlagEvent != null)
            {
                ReplyChangePlayerFlagEvent(result, flagName);
            }
        }

        public void RaiseReplySoloGameOverSettlementEvent(SettlementResult result, int progressID)
        {
            if (ReplySoloGameOverSettlementEvent != null)
            {
                ReplySoloGameOverSettlementEvent(result, progressID);
            }
        }

        public void RaiseReplyBattleRoyaleStatisticEvent(SettlementResult result, int rankID)
        {
            if (ReplyBattleRoyaleStatisticEvent != null)
            {
                ReplyBattleRoyaleStatisticEvent(result, rankID);
            }
        }

        /// <summary>
        /// The message object is passed as given; nothing here checks or casts it.
        /// </summary>
        public void RaiseReplyClaimDailyRewardEvent(DailyRewardResult result, RewardReplyMessage message)
        {
            if (ReplyClaimDailyRewardEvent != null)
            {
                ReplyClaimDailyRewardEvent(result, message);
            }
        }

        public void RaiseReplyClaimTermlyRewardEvent(InventoryResult result)
        {
            if (ReplyClaimTermlyRewardEvent != null)
            {
                ReplyClaimTermlyRewardEvent(result);
            }
        }

        /// <summary>
        /// This event has no result argument; subscribers get only the item list.
        /// </summary>
        public void RaiseReplyRefreshTermlyStateEvent(ItemListMessage message)
        {
            if (ReplyRefreshTermlyStateEvent != null)
            {
                ReplyRefreshTermlyStateEvent(message);
            }
        }

        /// <summary>
        /// Result first, then the VirtualHeadData, the same order ReplyRandomVirtualHead reads
        /// them.
        /// </summary>
        public void RaiseReplyRandomVirtualHeadEvent(InventoryResult result, VirtualHeadData message)
        {
            if (ReplyRandomVirtualHeadEvent != null)
            {
                ReplyRandomVirtualHeadEvent(result, message);
            }
        }

        #endregion

        #region External Methods

        /// <summary>
        /// Assigned from outside; RemoteServer.Init installs its ServerServiceProxy here.
        /// </summary>
        public IServerService ServerService { get { return serverService; } set { serverService = value; } }
        /// <summary>
        /// The first read of Instance touches Nested, whose static constructor builds the
        /// ClientService. The runtime runs that constructor once, so concurrent first reads get the
        /// same object.
        /// </summary>
        public static ClientService Instance { get { return Nested.instance; } }

        /// <summary>
        /// Forwards to the handler table; what happens on a repeated message type is decided by
        /// NetworkMessageHandlers.
        /// </summary>
        void RegisterHandler(ushort msgType, NetworkMessageDelegate handler)
        {
            handlers.RegisterHandler(msgType, handler);
        }

        #endregion

        /// <summary>
        /// Its explicit static constructor defers creating the instance until Instance is first
        /// read, rather than when ClientService itself is loaded.
        /// </summary>
        private class Nested
        {
            internal static readonly ClientService instance;

            static Nested()
            {
                instance = new ClientService();
            }
        }
    }
}
