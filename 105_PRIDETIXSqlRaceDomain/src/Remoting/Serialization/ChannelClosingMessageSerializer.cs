/*
 * Handles channel-closing messages, which carry no payload. Serialize emits an empty byte array
 * under the message's key and type, and Deserialize ignores the data and returns a new
 * ChannelClosingMessage.
 */
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class ChannelClosingMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, new byte[] { });
        }

        public MessageBase Deserialize(DataMessage data)
        {
            return new ChannelClosingMessage();
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.ChannelClosingMessage, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version0;
    }
}
