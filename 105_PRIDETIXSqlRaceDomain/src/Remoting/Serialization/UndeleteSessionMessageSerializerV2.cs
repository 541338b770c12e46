/*
 * Version 8 serializer for undelete-session messages, whose payload is the session key followed by
 * the sender id, each written as a Guid. Deserialize reads them in the same order. Changing the
 * write order without the read order would swap the two values.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// This is the serializer for the Undelete session message
    /// </summary>
    internal class UndeleteSessionMessageSerializerV2 : IMessageSerializer, ISelectableSerializer
    {
        #region IMessageSerializer Members

        public DataMessage Serialize(MessageBase message)
        {
            var undeleteSessionMessage = (UndeleteSessionMessage)message;
            using (var stream = new MemoryStream())
            {
                stream.WriteGuid(undeleteSessionMessage.SessionKey);
                // Written after the session key, so unlike version 1 the sender id survives the
                // round trip.
                stream.WriteGuid(undeleteSessionMessage.SenderId);
                return new DataMessage(
                    message.MessageKey,
                    message.MessageType,
                    MessageVersion,
                    stream.ToArray()
                    );
            }
        }
        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var deleteSessionKey = (SessionKey)stream.ReadGuid();
                // This read expects a second Guid, which a version 1 payload does not contain.
                var senderId= stream.ReadGuid();
                return new UndeleteSessionMessage(deleteSessionKey, senderId);
            }
        }
        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.UndeleteSession, MessageVersion); }
        }

        public MessageVersion MessageVersion
        {
            // Must differ from Version1 so the selector can tell the two UndeleteSession payload
            // layouts apart.
            get { return MessageVersion.Version8; }
        }

        #endregion
    }
}
