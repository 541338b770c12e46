using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Request serializer for CAN data at version 1. Deserialize must read fields in exactly the
    /// order Serialize writes them, because the payload carries no field tags or lengths between
    /// fixed-size values.
    /// </summary>
    internal class GetCanDataMessageSerializerV1 : IMessageSerializer
    {
        public MessageVersion MessageVersion => MessageVersion.Version20;

        public SerializerSelector selector => new(MessageEntityType.GetCanData, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            // Convert the byte array to a stream
            using var stream = new MemoryStream(data.Message);

            // START Deserialising common fields

            // Deserialise the session key and the connection string
            var sessionKey = (SessionKey)stream.ReadGuid();
            // The connection string comes straight after the key, so the fixed-size fields below
            // only start once the string has been read.
            var connectionString = stream.ReadString();

            // Deserialise the raw data type and the bus ID
            var sqlRaceDataSource = (byte)stream.ReadByte();
            // The data source byte is read before the bus ID to match the write order. Swapping
            // the two would shift every later field.
            var busId = stream.ReadUInt16();

            // Deserialise the CAN id
            var canId = stream.ReadUInt32();

            // Deserialise the number of samples
            var numberSamples = stream.ReadInt32();

            // Deserialise the direction
            var direction = (StepDirection)(byte)stream.ReadByte();

            // Deserialise the start and end time
            var startTime = stream.ReadInt64();
            // Start and end are written as raw 64-bit values in that order. Nothing here checks
            // that start is at or before end.
            var endTime = stream.ReadInt64();

            // Return the message
            return new GetCanDataMessage(sessionKey, connectionString, sqlRaceDataSource, busId, canId, numberSamples, direction, startTime, endTime);
        }

        /// <summary>
        /// The layout is key, connection string, data type byte, bus ID, CAN ID, sample count,
        /// direction byte, start, end. Any change here needs the same change in Deserialize.
        /// </summary>
        public DataMessage Serialize(MessageBase message)
        {
            // Cast the message
            var testedMessage = (GetCanDataMessage)message;

            // Create a memory stream to store the serialized data
            using var memoryStream = new MemoryStream();

            // START Serialising common fields
            // Serialise the session key
            memoryStream.WriteGuid(testedMessage.MessageKey);

            // Serialise the connection string
            memoryStream.WriteString(testedMessage.ConnectionString);

            // Serialise the raw data type
            memoryStream.WriteByte(testedMessage.RequestedDataType);

            // Serialise the bus ID
            memoryStream.WriteUInt16(testedMessage.BusId);

            // Serialise the CAN ID
            memoryStream.WriteUInt32(testedMessage.CanId);

            // Serialise the number of samples
            memoryStream.WriteInt32(testedMessage.NumberOfSamples);

            // Serialise the direction
            memoryStream.WriteByte((byte)testedMessage.Direction);

            // Serialise the start time
            memoryStream.WriteInt64(testedMessage.StartTime);

            // Serialise the end time
            memoryStream.WriteInt64(testedMessage.EndTime);

            // Make the message and return it
            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
        }
    }
}
