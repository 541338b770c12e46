/*
 * Handles the end-of-data marker, whose content lies entirely in the envelope. Serialize sends an
 * empty byte array, and Deserialize ignores the payload and rebuilds the message from the
 * envelope's key alone.
 */
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class EndDataMessageSerializer : IMessageSerializer, ISelectableSerializer
{
    public DataMessage Serialize(MessageBase message)
    {
        return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, new byte[0]);
    }

    public MessageBase Deserialize(DataMessage data)
    {
        return new EndDataMessage(data.MessageKey);
    }

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.EndData, MessageVersion);

    public MessageVersion MessageVersion => MessageVersion.Version0;
}
