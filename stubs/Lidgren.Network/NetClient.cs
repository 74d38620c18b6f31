// Stand-in for Lidgren.Network's NetClient: one connection to the game server over TCP. Every
// message travels as a frame, its length (4 bytes, little-endian) and then its bytes; whatever the
// method asked, delivery is TCP's, reliable and ordered. Frames received wait in a queue until
// ReadMessage takes them on the game's thread.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
    public enum NetConnectionStatus { None, InitiatedConnect, Connected, Disconnected }

    public class NetClient
    {
        readonly object sync = new object();
        readonly ConcurrentQueue<NetIncomingMessage> received = new ConcurrentQueue<NetIncomingMessage>();
        TcpClient connection;
        NetConnectionStatus status;

        public NetConnectionStatus ConnectionStatus { get { return status; } }

        public NetOutgoingMessage CreateMessage() { return new NetOutgoingMessage(); }

        /// <summary>
        /// Starts connecting and returns at once: ConnectionStatus turns Connected, or Disconnected
        /// when the server is not there or the connection is lost later.
        /// </summary>
        public void Connect(string host, int port)
        {
            var tcp = new TcpClient();
            lock (sync)
            {
                if (status == NetConnectionStatus.InitiatedConnect || status == NetConnectionStatus.Connected) return;
                connection = tcp;
                status = NetConnectionStatus.InitiatedConnect;
            }
            new Thread(() => Receive(tcp, host, port)) { IsBackground = true, Name = "NetClient" }.Start();
        }

        void Receive(TcpClient tcp, string host, int port)
        {
            try
            {
                tcp.NoDelay = true;
                tcp.Connect(host, port);
                SetStatus(tcp, NetConnectionStatus.Connected);
                var reader = new BinaryReader(tcp.GetStream());
                while (true)
                {
                    int length = reader.ReadInt32();
                    var bytes = reader.ReadBytes(length);
                    if (bytes.Length < length) break;
                    var message = new NetIncomingMessage();
                    message.Write(bytes);
                    received.Enqueue(message);
                }
            }
            catch (Exception)
            {
                // Refused, closed by the server, or shut down here: either way the connection is over.
            }
            tcp.Close();
            SetStatus(tcp, NetConnectionStatus.Disconnected);
        }

        void SetStatus(TcpClient tcp, NetConnectionStatus newStatus)
        {
            lock (sync)
            {
                if (connection == tcp) status = newStatus;
            }
        }

        /// <summary>The next message received, or null when none is waiting.</summary>
        public NetIncomingMessage ReadMessage()
        {
            NetIncomingMessage message;
            return received.TryDequeue(out message) ? message : null;
        }

        public NetSendResult SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method)
        {
            lock (sync)
            {
                if (status != NetConnectionStatus.Connected) return NetSendResult.FailedNotConnected;
                try
                {
                    var frame = new byte[4 + msg.LengthBytes];
                    BitConverter.GetBytes(msg.LengthBytes).CopyTo(frame, 0);
                    Buffer.BlockCopy(msg.Data, 0, frame, 4, msg.LengthBytes);
                    connection.GetStream().Write(frame, 0, frame.Length);
                    return NetSendResult.Sent;
                }
                catch (Exception)
                {
                    return NetSendResult.FailedNotConnected;
                }
            }
        }

        /// <summary>Closes the connection; the client is not used again.</summary>
        public void Shutdown(string bye)
        {
            TcpClient tcp;
            lock (sync)
            {
                tcp = connection;
                connection = null;
                status = NetConnectionStatus.Disconnected;
            }
            if (tcp != null) tcp.Close();
        }
    }
}
