/*
 * Sends client requests to a game server over a Lidgren NetClient. ServerServiceProxy turns each
 * IServerService call into one outgoing message, a 16-bit ColorRoadOpcode followed by that call's
 * arguments, passes it through MessageCodec and sends it reliable and ordered.
 * ServerServiceWrapper implements the same interface but only records each call as a closure over
 * the wrapped service in a write queue; nothing reaches the wrapped service until a caller takes
 * the queue from GetQueue and invokes its actions. Wrapping a proxy in the wrapper therefore
 * defers every send to whichever loop drains that queue.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// proxy to real net client
    /// </summary>
    public class ServerServiceProxy : IServerService
    {
        NetClient client;

        /// <summary>
        /// Inside a static field initializer the current method is the static constructor, so
        /// DeclaringType is this class and the logger is named after it.
        /// </summary>
        static readonly ILogger logger = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        MessageCodec messageEncoder;

        public ServerServiceProxy(NetClient client)
        {
            this.client = client;
            // The codec gets the same client, and every message built here goes through it in
            // SendMessage before leaving.
            this.messageEncoder = new MessageCodec(client);
        }

        public void CreateAccount(string username,string password)
        {
            // Every request starts with the opcode as a ushort; the server must read the fields in
            // the same order, here two length-prefixed strings for username then password.
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientCreateAccount);
            msg.Write(username);
            msg.Write(password);
            // ReliableOrdered makes the server see requests in the order they were sent, for
            // example a CreateAccount before a following Login.
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void Login(string username, string password)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientLogin);
            msg.Write(username);
            msg.Write(password);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void Logout()
        {
            NetOutgoingMessage msg = CreateMessage();
            // Requests without arguments carry only the opcode.
            msg.Write((ushort)ColorRoadOpcode.ClientLoggout);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void SetUsername(string username)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientSetUsername);
            msg.Write(username);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void SetUserIcon(string icon)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientSetIcon);
            msg.Write(icon);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetPlayerData()
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientGetPlayerData);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetInventoryData()
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientGetInventoryData);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetStateData()
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientGetStateData);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void GameOverSettlement(int rank)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientGameOverSettlement);
            // rank goes out as a 32-bit signed int.
            msg.Write(rank);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void UnlockItems(string itemID, ItemType itemType, int count)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientUnlockItems);
            msg.Write(itemID);
            // The enum is sent as its int value, so reordering ItemType members changes what the
            // server receives.
            msg.Write((int)itemType);
            msg.Write(count);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void SelectPlayerAvatar(string itemId)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientSelectPlayerAvatar);
            msg.Write(itemId);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void ClaimNormalReward(int count)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientClaimNormalReward);
            msg.Write(count);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void SetTutorialState(int stateCount)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientSetTutorialState);
            msg.Write(stateCount);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetTutorialState()
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientGetTutorialState);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void SetTutorialFlag(uint flag)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientSetTutorialFlag);
            // flag is written as an unsigned 32-bit value, unlike the signed ints of the other
            // requests.
            msg.Write(flag);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void GetTutorialFlag()
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientGetTutorialFlag);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void ChangePlayerFlag(string flagName)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientChangePlayerFlag);
            msg.Write(flagName);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void SoloGameOverSettlement(int progressID)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientSoloGameOverSettlement);
            msg.Write(progressID);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void BattleRoyaleStatistic(int rankID)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientBattleRoyaleStatistic);
            msg.Write(rankID);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void ClaimDailyReward()
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientClaimDailyReward);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void ClaimTermlyReward(string itemID, ItemType itemType, int count)
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientClaimTermlyReward);
            msg.Write(itemID);
            msg.Write((int)itemType);
            msg.Write(count);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void RefreshTermlyState()
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientRefreshTermlyState);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void RefreshDailyFirstGameState()
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientRefreshDailyFirstGame);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void RandomVirtualHead()
        {
            NetOutgoingMessage msg = CreateMessage();
            msg.Write((ushort)ColorRoadOpcode.ClientRandomVirtualHead);
            SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// All requests are built from the wrapped client, so the same NetClient both allocates and
        /// sends them.
        /// </summary>
        public NetOutgoingMessage CreateMessage()
        {
            return client.CreateMessage();
        }

        public NetSendResult SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method)
        {
            // The codec runs after all fields are written and before the send, so it sees the
            // complete payload; the Lidgren send result is returned unchanged.
            messageEncoder.EncodeMessage(msg);
            return client.SendMessage(msg, method);
        }

    }

    /// <summary>
    /// Deferring implementation of IServerService: each call becomes an Action queued for later
    /// rather than an immediate call on the wrapped service.
    /// </summary>
    public class ServerServiceWrapper : IServerService
    {
        IServerService serverService;
        /// <summary>
        /// Two queues used as a double buffer: callers add to writeQueue while the consumer works
        /// through the one handed out by GetQueue.
        /// </summary>
        Queue<Action> readQueue;
        Queue<Action> writeQueue;
        static readonly ILogger logger = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public ServerServiceWrapper(IServerService serverService)
        {
            this.serverService = serverService;
            writeQueue = new Queue<Action>();
            readQueue = new Queue<Action>();
        }

        public void CreateAccount(string username, string password)
        {
            // The lambda captures the arguments as they are at this call; the wrapped service is
            // called only when the queued action is invoked.
            SendMessage(()=>serverService.CreateAccount(username,password));
        }

        public void Login(string username, string password)
        {
            SendMessage(() => serverService.Login(username, password));
        }

        public void Logout()
        {
            // Even argument-free requests are queued, so their order relative to other calls is
            // kept.
            SendMessage(() => serverService.Logout());
        }

        public void SetUsername(string username)
        {
            SendMessage(() => serverService.SetUsername(username));
        }

        public void SetUserIcon(string icon)
        {
            SendMessage(() => serverService.SetUserIcon(icon));
        }

        public void GetPlayerData()
        {
            SendMessage(() => serverService.GetPlayerData());
        }

        public void GetInventoryData()
        {
            SendMessage(() => serverService.GetInventoryData());
        }

        public void GetStateData()
        {
            SendMessage(() => serverService.GetStateData());
        }

        public void GameOverSettlement(int rank)
        {
            SendMessage(() => serverService.GameOverSettlement(rank));
        }

        public void UnlockItems(string itemID, ItemType itemType, int count)
        {
            SendMessage(() => serverService.UnlockItems(itemID,itemType,count));
        }

        public void SelectPlayerAvatar(string itemId)
        {
            SendMessage(() => serverService.SelectPlayerAvatar(itemId));
        }

        public void ClaimNormalReward(int count)
        {
            SendMessage(() => serverService.ClaimNormalReward(count));
        }

        public void SetTutorialState(int stateCount)
        {
            SendMessage(() => serverService.SetTutorialState(stateCount));
        }

        public void GetTutorialState()
        {
            SendMessage(() => serverService.GetTutorialState());
        }

        public void SetTutorialFlag(uint flag)
        {
            SendMessage(() => serverService.SetTutorialFlag(flag));
        }

        public void GetTutorialFlag()
        {
            SendMessage(() => serverService.GetTutorialFlag());
        }

        public void ChangePlayerFlag(string flagName)
        {
            SendMessage(() => serverService.ChangePlayerFlag(flagName));
        }

        public void SoloGameOverSettlement(int progressID)
        {
            SendMessage(() => serverService.SoloGameOverSettlement(progressID));
        }

        public void BattleRoyaleStatistic(int rankID)
        {
            SendMessage(() => serverService.BattleRoyaleStatistic(rankID));
        }

        public void ClaimDailyReward()
        {
            SendMessage(() => serverService.ClaimDailyReward());
        }

        public void ClaimTermlyReward(string itemID, ItemType itemType, int count)
        {
            SendMessage(() => serverService.ClaimTermlyReward(itemID, itemType, count));
        }

        public void RefreshTermlyState()
        {
            SendMessage(() => serverService.RefreshTermlyState());
        }

        public void RefreshDailyFirstGameState()
        {
            SendMessage(() => serverService.RefreshDailyFirstGameState());
        }

        public void RandomVirtualHead()
        {
            SendMessage(() => serverService.RandomVirtualHead());
        }

        public void SendMessage(Action action)
        {
           // Only enqueues; there is no locking, so enqueueing and GetQueue must happen on one
           // thread or be synchronized by the caller.
           writeQueue.Enqueue(action);
        }

        public Queue<Action> GetQueue()
        {
            // Exchanges the two queue references, so the returned queue holds every action queued
            // since the previous call and new calls go into the other one. The caller should empty
            // it before calling GetQueue again, since it becomes the write queue after the next
            // exchange and leftover actions would be handed out a second time. Example: calls A
            // and B, then GetQueue returns A and B; a call C made while draining lands in the
            // other queue and comes back on the next GetQueue.
            Utility.Swap(ref writeQueue, ref readQueue);
            return readQueue;
        }
    }
}
