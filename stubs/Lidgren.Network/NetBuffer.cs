// Stand-in for Lidgren.Network's NetBuffer: a growing byte buffer that writes and reads the value
// types the game sends, little-endian, strings as a length and UTF-8 bytes. The client is in
// NetClient.cs.
using System;
using System.Text;

namespace Lidgren.Network
{
    public class NetBuffer
    {
        byte[] data = new byte[16];
        int length;
        int position;

        void WriteBytes(byte[] bytes)
        {
            if (length + bytes.Length > data.Length) Array.Resize(ref data, Math.Max(data.Length * 2, length + bytes.Length));
            Buffer.BlockCopy(bytes, 0, data, length, bytes.Length);
            length += bytes.Length;
        }

        byte[] ReadBytes(int count)
        {
            if (count < 0 || position + count > length) throw new IndexOutOfRangeException("Trying to read past the buffer size");
            var bytes = new byte[count];
            Buffer.BlockCopy(data, position, bytes, 0, count);
            position += count;
            return bytes;
        }

        /// <summary>The buffer's bytes; the first LengthBytes of them are written.</summary>
        public byte[] Data { get { return data; } }

        public int LengthBytes { get { return length; } }

        public void Write(byte[] source) { WriteBytes(source); }
        /// <summary>
        /// This stub writes a whole byte for a bool, whereas Lidgren's NetBuffer packs a bool into
        /// a single bit.
        /// </summary>
        public void Write(bool source) { WriteBytes(new[] { (byte)(source ? 1 : 0) }); }
        public void Write(byte source) { WriteBytes(new[] { source }); }
        public void Write(ushort source) { WriteBytes(BitConverter.GetBytes(source)); }
        public void Write(int source) { WriteBytes(BitConverter.GetBytes(source)); }
        public void Write(uint source) { WriteBytes(BitConverter.GetBytes(source)); }
        public void Write(long source) { WriteBytes(BitConverter.GetBytes(source)); }

        /// <summary>
        /// This stub writes the byte count as a fixed four-byte int, and ReadString reads it back
        /// the same way, whereas Lidgren writes it as a variable-length integer.
        /// </summary>
        public void Write(string source)
        {
            var bytes = Encoding.UTF8.GetBytes(source ?? string.Empty);
            Write(bytes.Length);
            WriteBytes(bytes);
        }

        public bool ReadBoolean() { return ReadBytes(1)[0] != 0; }
        public byte ReadByte() { return ReadBytes(1)[0]; }
        public ushort ReadUInt16() { return BitConverter.ToUInt16(ReadBytes(2), 0); }
        public int ReadInt32() { return BitConverter.ToInt32(ReadBytes(4), 0); }
        public uint ReadUInt32() { return BitConverter.ToUInt32(ReadBytes(4), 0); }
        public long ReadInt64() { return BitConverter.ToInt64(ReadBytes(8), 0); }
        public string ReadString() { return Encoding.UTF8.GetString(ReadBytes(ReadInt32())); }
    }

    public sealed class NetOutgoingMessage : NetBuffer
    {
        internal NetOutgoingMessage() { }
    }

    public sealed class NetIncomingMessage : NetBuffer
    {
        internal NetIncomingMessage() { }
    }

    public enum NetDeliveryMethod { Unreliable, ReliableOrdered }

    public enum NetSendResult { FailedNotConnected, Sent, Queued }
}
