using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The payload holds the mapped values and the mapped timestamps, each preceded by a flag
    /// telling whether it is present; the session key travels as the message key.
    /// </summary>
    internal class MappedValuesResponseMessageSerializer : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version0;

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.MappedValuesResponseMessage, MessageVersion);

        public DataMessage Serialize(MessageBase message)
        {
            var response = (MappedValuesResponseMessage)message;
            using (var stream = new MemoryStream())
            {
                // The presence flag lets a null array come back as null rather than as an empty
                // array.
                stream.WriteBoolean(response.Values != null);
                if (response.Values != null)
                {
                    stream.WriteDoubleArray(response.Values);
                }

                stream.WriteBoolean(response.Times != null);
                if (response.Times != null)
                {
                    stream.WriteLongArray(response.Times);
                }

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                // Values are read before times, matching the write order. The session key comes
                // from the message key.
                var values = stream.ReadBoolean() ? stream.ReadDoubleArray() : null;
                var times = stream.ReadBoolean() ? stream.ReadLongArray() : null;
                return new MappedValuesResponseMessage((SessionKey)data.MessageKey, values, times);
            }
        }
    }
}
