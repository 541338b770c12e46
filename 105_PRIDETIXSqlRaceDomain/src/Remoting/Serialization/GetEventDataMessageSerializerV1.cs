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
    internal class GetEventDataMessageSerializerV1 : IMessageSerializer
    {
        /// <summary>
        /// Version 1 adds a connection string after the key, so the payload is not compatible with
        /// the version 0 reader.
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version1;
        public SerializerSelector selector => new(MessageEntityType.GetEventData, MessageVersion);


        public MessageBase Deserialize(DataMessage data)
        {
            // Convert the byte array to a stream
            using var stream = new MemoryStream(data.Message);

            // START Deserialising common fields

            // Deserialise the session key
            var sessionKey = (SessionKey)stream.ReadGuid();
            // Must be read before the times so the 64-bit fields line up.
            var connection = stream.ReadString();

            // Deserialise the start and end timestamps
            var startTime = stream.ReadInt64();
            var endTime = stream.ReadInt64();

            return new GetEventDataMessage(sessionKey, connection, startTime, endTime);
        }

        /// <summary>
        /// The write order must stay key, connection string, start, end to match Deserialize.
        /// </summary>
        public DataMessage Serialize(MessageBase message)
        {
            var testedMessage = (GetEventDataMessage)message;

            // Create a memory stream to store the serialized data
            using var memoryStream = new MemoryStream();

            // START Serialising common fields

            // Serialise the session key
            memoryStream.WriteGuid(testedMessage.MessageKey);

            // Write the connection string
            memoryStream.WriteString(testedMessage.ConnectionString);

            // Serialise the start and end timestamps
            memoryStream.WriteInt64(testedMessage.StartTime);
            memoryStream.WriteInt64(testedMessage.EndTime);

            // Make the message and return it
            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
        }
    }
}
