/*
 * Remove-session encoding registered under message Version7, whose payload holds the session key
 * GUID followed by the sender id GUID. Deserialize reads the two GUIDs in that order, so changing
 * the order on one side only would swap the key and the sender.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class RemoveSessionMessageSerializerV2 : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (RemoveSessionMessage)message;
            using (var stream = new MemoryStream())
            {
                stream.WriteGuid(typedMessage.SessionKey);
                // The sender id follows the session key. The version 0 layout stops before it,
                // which is why that reader substitutes Guid.Empty.
                stream.WriteGuid(typedMessage.SenderId);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)stream.ReadGuid();
                var senderId = stream.ReadGuid();
                return new RemoveSessionMessage
                    (
                        sessionKey,
                        senderId
                    );
            }
        }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.RemoveSession, MessageVersion); }
        }

        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version7; }
        }
    }
}
