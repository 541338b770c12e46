/*
 * Version 0 delete-session serializer. Its payload is a single GUID holding the session key. The
 * message key, type and version ride on the envelope.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class DeleteSessionMessageSerializer : IMessageSerializer, ISelectableSerializer
{
    public DataMessage Serialize(MessageBase message)
    {
        var deleteSessionMessage = (DeleteSessionMessage)message;
        using MemoryStream stream = new();
        stream.WriteGuid(deleteSessionMessage.SessionKey);

        return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
    }

    public MessageBase Deserialize(DataMessage data)
    {
        using MemoryStream stream = new(data.Message);
        // Version 0 carries no sender, so Guid.Empty fills that argument.
        return new DeleteSessionMessage(stream.ReadGuid(), Guid.Empty);
    }

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.DeleteSession, MessageVersion);
    public MessageVersion MessageVersion => MessageVersion.Version0;
}
