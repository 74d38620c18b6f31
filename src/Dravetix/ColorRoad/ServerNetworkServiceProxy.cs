using Lidgren.Network;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// The online session's requests over the network client; ConnectionController installs it as
    /// ClientNetworkService's ServerService. Each request is one message headed by the id of the
    /// reply it asks for, as ClientNetworkService registers it, then its argument as an object, and
    /// it is encoded by MessageCodec as ServerServiceProxy's requests are.
    /// </summary>
    public class ServerNetworkServiceProxy : IServerNetworkService
    {
        NetClient client;

        MessageCodec messageEncoder;

        public ServerNetworkServiceProxy(NetClient client)
        {
            this.client = client;
            this.messageEncoder = new MessageCodec(client);
        }

        public void Login(AccountArgs args)
        {
            SendMessage(60295, args);
        }

        public void Logout()
        {
            SendMessage(46145, null);
        }

        public void Reconnect(ReconnectArgs args)
        {
            SendMessage(55608, args);
        }

        public void GetGameStateData()
        {
            SendMessage(29861, null);
        }

        public void GetAccountData()
        {
            SendMessage(47000, null);
        }

        public void GetMailboxData()
        {
            SendMessage(18766, null);
        }

        public void GetSocialData()
        {
            SendMessage(18156, null);
        }

        /// <summary>
        /// The popup comes back as a system event.
        /// </summary>
        public void GetPopup()
        {
            SendMessage(58754, null);
        }

        public void DownloadCloudDocument()
        {
            SendMessage(1391, null);
        }

        public void UploadCloudDocument(CloudDocumentPackage package)
        {
            SendMessage(50946, package);
        }

        public void SyncCloudDocument(CloudPatchPackage package)
        {
            SendMessage(15988, package);
        }

        /// <summary>
        /// Cloud requests are sent from CloudStorageService's worker thread; the client serializes
        /// the sends.
        /// </summary>
        NetSendResult SendMessage(ushort msgType, object argument)
        {
            NetOutgoingMessage msg = client.CreateMessage();
            msg.Write(msgType);
            if (argument != null)
            {
                msg.WriteObject(argument);
            }
            messageEncoder.EncodeMessage(msg);
            return client.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }
    }
}
