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

        public void EncodeMessage(NetOutgoingMessage msg)
        {
        }
    }
}
