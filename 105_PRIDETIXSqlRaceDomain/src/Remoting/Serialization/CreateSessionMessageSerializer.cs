/*
 * Version 0 layout for a create-session request: key GUID, identifier string, recorded date, team
 * id as an unsigned 32-bit integer, then the session type string. This layout carries neither a
 * connection string nor a sender id.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class CreateSessionMessageSerializer : IMessageSerializer, ISelectableSerializer
{
    public DataMessage Serialize(MessageBase message)
    {
        var request = (CreateSessionMessage)message;
        using MemoryStream stream = new();
        // request.Key is written here, separately from the MessageKey the envelope carries.
        stream.WriteGuid(request.Key);
        stream.WriteString(request.Identifier);
        stream.WriteDateTime(request.DateRecorded);
        stream.WriteUInt32(request.TeamId);
        stream.WriteString(request.SessionType);

        return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
    }

    public MessageBase Deserialize(DataMessage data)
    {
        using MemoryStream stream = new(data.Message);
        var key = stream.ReadGuid();
        var identifier = stream.ReadString();
        var dateRecorded = stream.ReadDateTime();
        var teamId = stream.ReadUInt32();
        var sessionType = stream.ReadString();

        // Fields missing from the version 0 layout come back as null for the connection string and
        // Guid.Empty for the sender id.
        return new CreateSessionMessage(key, null, identifier, dateRecorded, teamId, sessionType, Guid.Empty);
    }

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.CreateSessionMessage, MessageVersion);

    public MessageVersion MessageVersion => MessageVersion.Version0;
}
