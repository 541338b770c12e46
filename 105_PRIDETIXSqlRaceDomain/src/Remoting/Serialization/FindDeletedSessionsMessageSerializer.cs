/*
 * Maps a FindDeletedSessionsMessage to a Version1 DataMessage that carries no payload bytes, and
 * back.
 */
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    class FindDeletedSessionsMessageSerializer : IMessageSerializer, ISelectableSerializer
    {

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (FindDeletedSessionsMessage)message;

            // Only the key, type and version on the DataMessage travel; the payload is an empty
            // array.
            return new DataMessage(typedMessage.MessageKey, typedMessage.MessageType, MessageVersion, new byte[0]);
        }

        public MessageBase Deserialize(DataMessage data)
        {
            // The payload is not read, so the rebuilt message always gets Guid.Empty in place of
            // any value the sender held.
            return new FindDeletedSessionsMessage(Guid.Empty);
        }

        public SerializerSelector selector =>
            new SerializerSelector(MessageEntityType.FindDeletedSessions, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version1;
    }
}
