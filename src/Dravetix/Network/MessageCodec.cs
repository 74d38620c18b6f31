using Lidgren.Network;

namespace Dravetix.Network
{
    /// <summary>
    /// Encodes each outgoing message of a client just before it is sent.
    /// </summary>
    public class MessageCodec
    {
        private NetClient client;

        public MessageCodec(NetClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Appends the FNV-1a checksum of the message's bytes; the server drops a message whose
        /// bytes do not match it.
        /// </summary>
        public void EncodeMessage(NetOutgoingMessage msg)
        {
            uint hash = 2166136261;
            for (int i = 0; i < msg.LengthBytes; i++)
            {
                hash = (hash ^ msg.Data[i]) * 16777619;
            }
            msg.Write(hash);
        }
    }
}
