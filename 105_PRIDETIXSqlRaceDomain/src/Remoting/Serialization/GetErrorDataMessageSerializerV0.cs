using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Version 0 of the error data request carries only the session key and the time range, with no
    /// connection string.
    /// </summary>
    internal class GetErrorDataMessageSerializerV0 : IMessageSerializer
    {
        public MessageBase Deserialize(DataMessage data)
        {
            // Convert the byte array to a stream
            using var stream = new MemoryStream(data.Message);

            // START Deserialising common fields

            // Deserialise the session key
            var sessionKey = (SessionKey)stream.ReadGuid();

            // Deserialise the start and end time
            var startTime = stream.ReadInt64();
            // The payload has no connection string at this version, so the rebuilt message always
            // gets null for it.
            var endTime = stream.ReadInt64();

            // Return the message
            return new GetErrorDataMessage(sessionKey, null, startTime, endTime);
        }

        /// <summary>
        /// Writes key, start and end, 24 bytes in total if the key is a 16-byte Guid. The
        /// connection string is dropped at this version.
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

            // Serialise the start time
            memoryStream.WriteInt64(errorMessage.StartTime);

            // Serialise the end time
            memoryStream.WriteInt64(errorMessage.EndTime);

            // Make the message and return it
            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
        }

        public SerializerSelector selector => new(MessageEntityType.GetErrorData, MessageVersion);

        public MessageVersion MessageVersion => MessageVersion.Version15;
    }
}
