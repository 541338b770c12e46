/*
 * Version 8 delete-session serializer. The payload is the session key GUID followed by the sender
 * id GUID, which adds one trailing field to the version 0 layout. Reads must follow the same order
 * as writes.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class DeleteSessionMessageSerializerV2 : IMessageSerializer, ISelectableSerializer
{
    public DataMessage Serialize(MessageBase message)
    {
        var deleteSessionMessage = (DeleteSessionMessage)message;
        using MemoryStream stream = new();
        stream.WriteGuid(deleteSessionMessage.SessionKey);
        stream.WriteGuid(deleteSessionMessage.SenderId);

        return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
    }

    public MessageBase Deserialize(DataMessage data)
    {
        using MemoryStream stream = new(data.Message);
        var sessionKey = stream.ReadGuid();
        // Read second because Serialize writes the sender after the session key.
        var senderId = stream.ReadGuid();
        return new DeleteSessionMessage(sessionKey, senderId);
    }

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.DeleteSession, MessageVersion);
    public MessageVersion MessageVersion => MessageVersion.Version8;
}
