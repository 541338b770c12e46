/*
 * Encodes a close-filter message as connection id, session id, filter parameter id, connection
 * string and sender id, and decodes by reading them back in that order. Serialize writes the
 * message key as the first Guid, and Deserialize treats that Guid as the connection id.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class CloseFilterPdaMessageSerialiserV0 : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var closeFilterPdaMessage = (CloseFilterPdaMessage)message;

            using (var stream = new MemoryStream())
            {
                stream.WriteGuid(message.MessageKey);
                // The session id is converted to a Guid for writing, and Deserialize casts it back
                // to a SessionKey.
                stream.WriteGuid((Guid)closeFilterPdaMessage.SessionId);
                stream.WriteString(closeFilterPdaMessage.FilterParameterId);
                stream.WriteString(closeFilterPdaMessage.ConnectionString);
                stream.WriteGuid(closeFilterPdaMessage.SenderId);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream stream = new MemoryStream(data.Message))
            {
                var connectionId = stream.ReadGuid();
                SessionKey sessionKey = (SessionKey)stream.ReadGuid();
                string FilterParameterId = stream.ReadString();
                var connectionString = stream.ReadString();
                var senderId = stream.ReadGuid();

                // The constructor takes the connection string before the filter parameter id, the
                // reverse of their order on the wire. Swapping these two arguments would still
                // compile but would mix up the two strings.
                return new CloseFilterPdaMessage(connectionId, sessionKey, connectionString, FilterParameterId, senderId);
            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.CloseFilterPdaMessage, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version7;
    }
}
