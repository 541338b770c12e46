/*
 * Converts a SessionIdentifierChangedMessage to and from a DataMessage payload at message version
 * 0. The payload is a GUID followed by the identifier string. Deserialize reads the same two items
 * in the same order and rebuilds the message, and the selector exposes this class under the
 * SessionIdentifierChangedMessage entity type.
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
    internal class SessionIdentifierChangedMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        #region IMessageSerializer Members

        public DataMessage Serialize(MessageBase message)
        {
            var deserializedMessage = (SessionIdentifierChangedMessage)message;

            using (var strm = new MemoryStream())
            {
                // The GUID written first is the message key, and Deserialize turns it back into
                // the session key for the rebuilt message.
                strm.WriteGuid(deserializedMessage.MessageKey);

                strm.WriteString(deserializedMessage.Identifier);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, strm.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {

            using (var strm = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)strm.ReadGuid();
                
                var identifier = strm.ReadString();

                return new SessionIdentifierChangedMessage(sessionKey, identifier);
            }
        }

        #endregion


        #region ISelectableSerializer Members

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.SessionIdentifierChangedMessage, MessageVersion);
            }
        }

        public MessageVersion MessageVersion { get { return MessageVersion.Version0; } }
        #endregion
    }
}
