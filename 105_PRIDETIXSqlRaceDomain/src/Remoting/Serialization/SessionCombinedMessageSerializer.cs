/*
 * Converts a SessionCombinedMessage to and from a DataMessage payload at message version 5.
 * Serialize writes the parent session key, the child session key and the connection string into a
 * memory stream. Deserialize reads them back in that same order, so the two methods must change
 * together. The selector pairs the SessionCombinedMessage entity type with the same version, so a
 * lookup can pick this serializer.
 */
using System;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class SessionCombinedMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        #region IMessageSerializer Members

        public DataMessage Serialize(MessageBase message)
        {
            var deserializedMessage = (SessionCombinedMessage)message;

            using (var strm = new MemoryStream(100))
            {
                strm.WriteGuid((Guid)deserializedMessage.ParentSessionKey);

                strm.WriteGuid((Guid)deserializedMessage.ChildSessionKey);

                strm.WriteString(deserializedMessage.ConnectionString);

                // The envelope reuses the incoming message's key and type, and only the version
                // comes from this class.
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, strm.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {

            using (var strm = new MemoryStream(data.Message))
            {
                var parentSessionKey = (SessionKey)strm.ReadGuid();

                var childSessionKey = (SessionKey)strm.ReadGuid();

                var connectionString = strm.ReadString();                

                return new SessionCombinedMessage(parentSessionKey, childSessionKey, connectionString);
            }
        }

        #endregion


        #region ISelectableSerializer Members

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector((MessageEntityType.SessionCombinedMessage), MessageVersion);
            }
        }

        public MessageVersion MessageVersion { get { return MessageVersion.Version5; } }
        #endregion
    }
}
