/*
 * Version 24 create-session serializer. It carries every field, including the connection string
 * and sender id. The connection string is inserted directly after the key instead of being
 * appended, so the field order differs from the version 8 layout from the second field onward.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class CreateSessionMessageSerializerV3 : IMessageSerializer, ISelectableSerializer
{
    public MessageVersion MessageVersion => MessageVersion.Version24;

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.CreateSessionMessage, this.MessageVersion);

    public MessageBase Deserialize(DataMessage data)
    {
        using MemoryStream stream = new(data.Message);
        var key = stream.ReadGuid();
        // Read second, right after the key. A reader using the version 8 order would take these
        // connection string bytes as the identifier.
        var connectionString = stream.ReadString();
        var identifier = stream.ReadString();
        var dateRecorded = stream.ReadDateTime();
        var teamId = stream.ReadUInt32();
        var sessionType = stream.ReadString();
        var senderId = stream.ReadGuid();

        return new CreateSessionMessage(key, connectionString, identifier, dateRecorded, teamId, sessionType, senderId);
    }

    public DataMessage Serialize(MessageBase message)
    {
        var request = (CreateSessionMessage)message;
        using MemoryStream stream = new();
        stream.WriteGuid(request.Key);
        // Must stay in second position to match the read order in Deserialize.
        stream.WriteString(request.ConnectionString);
        stream.WriteString(request.Identifier);
        stream.WriteDateTime(request.DateRecorded);
        stream.WriteUInt32(request.TeamId);
        stream.WriteString(request.SessionType);
        stream.WriteGuid(request.SenderId);

        return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
    }
}
