using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 1 of the error data request puts the connection string between the session key and
    /// the time range.
    /// </summary>
    internal class GetErrorDataMessageSerializerV1 : IMessageSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version16;

        public SerializerSelector selector => new(MessageEntityType.GetErrorData, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            // Convert the byte array to a stream
            using var stream = new MemoryStream(data.Message);

            // START Deserialising common fields

            // Deserialise the session key and the connection string
            var sessionKey = (SessionKey)stream.ReadGuid();
            // The string is read before the times, so a version 0 payload fed to this reader would
            // misplace the start and end values.
            var connection = stream.ReadString();

            // Deserialise the start and end time
            var startTime = stream.ReadInt64();
            var endTime = stream.ReadInt64();

            // Return the message
            return new GetErrorDataMessage(sessionKey, connection, startTime, endTime);
        }

        /// <summary>
        /// The write order must stay key, connection string, start, end to match Deserialize.
        /// </summary>
        public DataMessage Serialize(MessageBase message)
        {
            // Cast the message
            var errorMessage = (GetErrorDataMessage)message;

            // Create a memory stream to store the serialized data
            using var memoryStream = new MemoryStream();

            // START Serialising common fields

            // Serialise the session key
            memoryStream.WriteGuid(errorMessage.MessageKey);

            // Write the connection string
            memoryStream.WriteString(errorMessage.ConnectionString);

            // Serialise the start time
            memoryStream.WriteInt64(errorMessage.StartTime);

            // Serialise the end time
            memoryStream.WriteInt64(errorMessage.EndTime);

            // Make the message and return it
            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
        }
    }
}
