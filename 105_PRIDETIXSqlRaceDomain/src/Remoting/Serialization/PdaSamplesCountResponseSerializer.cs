/*
 * Converts a version 5 samples-count response to and from bytes that hold only the session key
 * GUID followed by an Int64 count; Serialize and Deserialize use this same order.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PdaSamplesCountResponseSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var PdaSamplesCountResponseMessage = (PdaSamplesCountResponse)message;
            using (var s = new MemoryStream())
            {
                s.WriteGuid(PdaSamplesCountResponseMessage.MessageKey);
                // The count is written and read back as Int64 on both sides, so the two methods
                // agree on its width.
                s.WriteInt64(PdaSamplesCountResponseMessage.Count);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, s.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var s = new MemoryStream(data.Message))
            {
                // The session key comes from the payload rather than from data.MessageKey, so
                // reading depends on Serialize having copied the key into the bytes.
                var sessionKey = (SessionKey)s.ReadGuid();
                var count = s.ReadInt64();
                return new PdaSamplesCountResponse(sessionKey, count);
            }
        }

        // Select proper message version

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.PdaSamplesCountResponse, MessageVersion); }
        }

        public MessageVersion MessageVersion { get { return MessageVersion.Version5; } }
    }
}
