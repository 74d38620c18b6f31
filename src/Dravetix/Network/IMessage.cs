using System;
using Lidgren.Network;

namespace Dravetix.Network
{
    /// <summary>
    /// A message that writes its changed fields to a buffer and merges them back on the other side.
    /// </summary>
    public interface IMessage
    {
        void Serialize(NetBuffer buffer);
        void Deserialize(NetBuffer buffer);
    }

    /// <summary>
    /// Handles one incoming message of the type it is registered for.
    /// </summary>
    public delegate void NetworkMessageDelegate(NetIncomingMessage im);

    /// <summary>
    /// Marks a message class whose Serialize and Deserialize are generated.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageCodeGenerationAttribute : Attribute
    {
        public bool Serialize;
        public bool Deserialize;

        public MessageCodeGenerationAttribute(bool serialize, bool deserialize)
        {
            Serialize = serialize;
            Deserialize = deserialize;
        }
    }

    /// <summary>
    /// The type a field is sent as, when it differs from the field's own type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MessagePropertyTypeAttribute : Attribute
    {
        public Type Type;

        public MessagePropertyTypeAttribute(Type type)
        {
            Type = type;
        }
    }
}
