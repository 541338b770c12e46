/*
 * Version 8 create-session serializer. It writes the same five fields as version 0, in the same
 * order, and then appends the sender id GUID. A version 8 payload therefore starts with a complete
 * version 0 layout.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class CreateSessionMessageSerializerV2 : IMessageSerializer, ISelectableSerializer
{
    public MessageVersion MessageVersion => MessageVersion.Version8;

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.CreateSessionMessage, MessageVersion);

    public MessageBase Deserialize(DataMessage data)
    {
        using MemoryStream stream = new(data.Message);
        var key = stream.ReadGuid();
        var identifier = stream.ReadString();
        var dateRecorded = stream.ReadDateTime();
        var teamId = stream.ReadUInt32();
        var sessionType = stream.ReadString();
        // Read last because version 8 appends the sender id after the version 0 fields.
        var senderId = stream.ReadGuid();

        // No connection string exists in this layout, so it is passed as null.
        return new CreateSessionMessage(key, null, identifier, dateRecorded, teamId, sessionType, senderId);
    }

    public DataMessage Serialize(MessageBase message)
    {
        var request = (CreateSessionMessage)message;
        using MemoryStream stream = new();
        stream.WriteGuid(request.Key);
        stream.WriteString(request.Identifier);
        stream.WriteDateTime(request.DateRecorded);
        stream.WriteUInt32(request.TeamId);
        stream.WriteString(request.SessionType);
        stream.WriteGuid(request.SenderId);

        return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
    }
}
