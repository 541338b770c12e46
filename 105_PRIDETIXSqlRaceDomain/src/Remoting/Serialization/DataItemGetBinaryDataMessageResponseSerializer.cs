/*
 * Passes a binary-data response through with no encoding. The message's Data bytes become the
 * envelope payload as they are, and the whole payload becomes the response data on the way back.
 * Registered for version 0.
 */
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class DataItemGetBinaryDataMessageResponseSerializer : IMessageSerializer, ISelectableSerializer
{
    public MessageVersion MessageVersion => MessageVersion.Version0;

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.DataItemGetBinaryDataMessageResponse, MessageVersion);

    public MessageBase Deserialize(DataMessage data)
    {
        // No stream or length prefix is involved, so the payload length equals the data length.
        return new DataItemGetBinaryDataMessageResponse(data.MessageKey, data.Message);
    }

    public DataMessage Serialize(MessageBase message)
    {
        var binaryDataMessage = (DataItemGetBinaryDataMessageResponse)message;
        return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, binaryDataMessage.Data);
    }
}
