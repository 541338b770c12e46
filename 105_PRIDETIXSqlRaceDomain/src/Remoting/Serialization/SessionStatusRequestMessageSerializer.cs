using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 0 of the session status request: the session key only, so the rebuilt message has
    /// no connection string.
    /// </summary>
    internal class SessionStatusRequestMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version0;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.SessionStatusRequest, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            using (var stream = new MemoryStream())
            {
                // The payload holds only the message key, which the rebuilt request uses as its
                // session key.
                stream.WriteGuid(message.MessageKey);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // This layout has no connection string, so the rebuilt request always carries null
                // for it.
                return new SessionStatusRequestMessage((SessionKey)stream.ReadGuid(), null);
            }
        }
    }
}
