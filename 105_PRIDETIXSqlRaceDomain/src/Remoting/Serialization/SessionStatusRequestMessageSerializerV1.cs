using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 1 of the session status request: the version 0 layout followed by the connection
    /// string.
    /// </summary>
    internal class SessionStatusRequestMessageSerializerV1 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version1;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.SessionStatusRequest, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (SessionStatusRequestMessage)message;
            using (var stream = new MemoryStream())
            {
                // The key is written first, as in version 0, so the two layouts differ only by the
                // trailing string.
                stream.WriteGuid(typedMessage.MessageKey);
                stream.WriteString(typedMessage.ConnectionString);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var sessionKey = (SessionKey)stream.ReadGuid();
                // Reads in the order Serialize writes: the key, then the connection string.
                var connectionString = stream.ReadString();
                return new SessionStatusRequestMessage(sessionKey, connectionString);
            }
        }
    }
}
