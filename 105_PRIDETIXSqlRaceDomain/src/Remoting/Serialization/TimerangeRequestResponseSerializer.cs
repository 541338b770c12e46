using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// The payload is the start and end time of the range as two Int64 values; the session key
    /// travels as the message key.
    /// </summary>
    internal class TimerangeRequestResponseSerializer : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion { get { return MessageVersion.Version0; } }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.TimerangeMessageResponse, MessageVersion); }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (TimerangeRequestMessageResponse)message;
            using (var stream = new MemoryStream())
            {
                stream.WriteInt64(typedMessage.TimeRange.StartTime);
                stream.WriteInt64(typedMessage.TimeRange.EndTime);
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, stream.ToArray());
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (var stream = new MemoryStream(data.Message))
            {
                var startTime = stream.ReadInt64();
                var endTime = stream.ReadInt64();
                return new TimerangeRequestMessageResponse((SessionKey)data.MessageKey, new TimeRange(startTime, endTime));
            }
        }
    }
}
