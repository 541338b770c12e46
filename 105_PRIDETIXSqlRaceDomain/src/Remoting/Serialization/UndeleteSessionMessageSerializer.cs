/*
 * Converts an undelete-session message to and from a version 1 payload that holds only the session
 * key, as one Guid. Serialize and Deserialize must agree on that single field. The sender id is
 * not carried, so it comes back as Guid.Empty.
 */
using System;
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
    internal class UndeleteSessionMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        #region IMessageSerializer Members

        public DataMessage Serialize(MessageBase message)
        {
            // The cast throws InvalidCastException if a message of another type is passed in.
            var undeleteSessionMessage = (UndeleteSessionMessage)message;
            using (var stream = new MemoryStream())
            {
                stream.WriteGuid(undeleteSessionMessage.SessionKey);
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
                // The envelope's MessageKey is not read here; the session key comes only from the
                // payload.
                var deleteSessionKey = (SessionKey)stream.ReadGuid();
                return new UndeleteSessionMessage(deleteSessionKey, Guid.Empty);
            }
        }
        public SerializerSelector selector
        {
            // Pairs UndeleteSession with Version1, which sets this layout apart from the version 8
            // one.
            get { return new SerializerSelector(MessageEntityType.UndeleteSession, MessageVersion); }
        }

        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version1; }
        }

        #endregion
    }
}
