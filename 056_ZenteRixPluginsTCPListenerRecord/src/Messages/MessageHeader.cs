/*
 * Immutable message header holding the type, version and body size, read before each message body
 * and used to pick its deserializer.
 */
namespace ZenteRix.Plugins.TCPListenerRecorder.Messages
{
    internal sealed class MessageHeader
    {
        public MessageHeader(MessageType messageType, ushort messageVersion, uint messageSize)
        {
            MessageType = messageType;
            MessageVersion = messageVersion;
            MessageSize = messageSize;
        }

        public uint MessageSize { get; }

        public MessageType MessageType { get; }

        public ushort MessageVersion { get; }
    }
}
