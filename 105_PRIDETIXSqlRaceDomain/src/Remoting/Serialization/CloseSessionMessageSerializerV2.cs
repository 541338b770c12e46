/*
 * Converts a close-session message to and from a version 8 payload that holds only the sender id
 * as a GUID. The message key, type and version travel on the DataMessage envelope, not inside the
 * bytes. The selector pairs the CloseSession entity type with this version.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class CloseSessionMessageSerializerV2 : IMessageSerializer, ISelectableSerializer
{
    public DataMessage Serialize(MessageBase message)
    {
        using MemoryStream stream = new();

        var closeSessionMessage = (CloseSessionMessage)message;
        stream.WriteGuid(closeSessionMessage.SenderId);

        return new(message.MessageKey, message.MessageType, this.MessageVersion, stream.ToArray());
    }

    public MessageBase Deserialize(DataMessage data)
    {
        using MemoryStream stream = new(data.Message);
        // This layout has no connection string, so deserialization passes null for it. The key
        // comes from the envelope.
        return new CloseSessionMessage(data.MessageKey, null, stream.ReadGuid());
    }

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.CloseSession, MessageVersion);

    public MessageVersion MessageVersion => MessageVersion.Version8;
}
