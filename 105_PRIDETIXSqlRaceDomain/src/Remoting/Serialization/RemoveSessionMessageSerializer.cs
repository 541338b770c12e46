/*
 * Version 0 encoding of a remove-session message, whose payload is only the session key GUID.
 * Deserialize rebuilds the message with Guid.Empty as the second constructor argument, where the
 * Version7 serializer passes the sender id it reads from the payload.
 */
using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class RemoveSessionMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (RemoveSessionMessage)message;
            using (var stream = new MemoryStream())
            {
                stream.WriteGuid(typedMessage.SessionKey);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // The session key is taken from the payload, not from the envelope's message key.
                var sessionKey = (SessionKey)stream.ReadGuid();
                return new RemoveSessionMessage
                    (
                        sessionKey,
                        Guid.Empty
                    );
            }
        }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.RemoveSession, MessageVersion); }
        }

        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version0; }
        }
    }
}
