using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Default GetEventDataMessage serializer that is used to send over events requests
    /// 
    /// Internal as this serializer is used by the outlining serializers
    /// </summary>
    internal class GetEventDataMessageSerializer : IMessageSerializer
    {
        /// <summary>
        /// Version 0 layout: session key, then start, then end. There is no connection string.
        /// </summary>
        public DataMessage Serialize(MessageBase message)
        {
            var testedMessage = (GetEventDataMessage)message;

            // Create a memory stream to store the serialized data
            using var memoryStream = new MemoryStream();

            // START Serialising common fields

            // Serialise the session key
            memoryStream.WriteGuid(testedMessage.MessageKey);

            // Serialise the start and end timestamps
            memoryStream.WriteInt64(testedMessage.StartTime);
            // End follows start. Deserialize relies on this order.
            memoryStream.WriteInt64(testedMessage.EndTime);

            // Make the message and return it
            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
        }

        /// <summary>
        /// Reads the fixed 3-field layout. The connection string is always null at this version.
        /// </summary>
        public MessageBase Deserialize(DataMessage data)
        {
            // Convert the byte array to a stream
            using var stream = new MemoryStream(data.Message);

            // START Deserialising common fields

            // Deserialise the session key
            var sessionKey = (SessionKey)stream.ReadGuid();

            // Deserialise the start and end timestamps
            var startTime = stream.ReadInt64();
            var endTime = stream.ReadInt64();

            return new GetEventDataMessage(sessionKey, null, startTime, endTime);
        }

        public SerializerSelector selector => new(MessageEntityType.GetEventData, MessageVersion);
        public MessageVersion MessageVersion => MessageVersion.Version0;
    }
}
