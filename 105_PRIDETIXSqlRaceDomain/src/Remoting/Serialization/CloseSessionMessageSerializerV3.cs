/*
 * Version 24 close-session serializer. Its payload is the sender GUID followed by the connection
 * string, which adds one trailing field to the version 8 layout. Deserialize must read fields in
 * the order Serialize writes them, or string bytes would be read as a GUID.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization;

class CloseSessionMessageSerializerV3 : IMessageSerializer, ISelectableSerializer
{
    public MessageVersion MessageVersion => MessageVersion.Version24;

    public SerializerSelector selector => new SerializerSelector(MessageEntityType.CloseSession, this.MessageVersion);

    public MessageBase Deserialize(DataMessage data)
    {
        using MemoryStream stream = new(data.Message);
        var senderId = stream.ReadGuid();
        var connectionString = stream.ReadString();
        // The constructor takes key, connection string, then sender id, which is not the order the
        // fields appear in the payload.
        return new CloseSessionMessage(data.MessageKey, connectionString, senderId);
    }

    public DataMessage Serialize(MessageBase message)
    {
        using MemoryStream stream = new();

        var closeSessionMessage = (CloseSessionMessage)message;
        stream.WriteGuid(closeSessionMessage.SenderId);
        stream.WriteString(closeSessionMessage.ConnectionString);

        return new DataMessage(message.MessageKey, message.MessageType, this.MessageVersion, stream.ToArray());
    }
}
