using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Request serializer for CAN data at version 0: the version 1 layout without the connection
    /// string, so the rebuilt message has none.
    /// </summary>
    internal class GetCanDataMessageSerializerV0 : IMessageSerializer
    {
        /// <summary>
        /// Despite the class name, this serializer is registered under Version19.
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version19;

        public SerializerSelector selector => new(MessageEntityType.GetCanData, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var stream = new MemoryStream(data.Message);

            // Fields are read in the exact order Serialize writes them. Any change must be made on
            // both sides.
            var sessionKey = (SessionKey)stream.ReadGuid();
            var sqlRaceDataSource = (byte)stream.ReadByte();
            var busId = stream.ReadUInt16();
            var canId = stream.ReadUInt32();
            var numberSamples = stream.ReadInt32();
            var direction = (StepDirection)(byte)stream.ReadByte();
            var startTime = stream.ReadInt64();
            var endTime = stream.ReadInt64();

            // This layout carries no connection string, so the message is rebuilt with null.
            return new GetCanDataMessage(sessionKey, null, sqlRaceDataSource, busId, canId, numberSamples, direction, startTime, endTime);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (GetCanDataMessage)message;

            using var memoryStream = new MemoryStream();
            // The message key is written as the first field and read back as the session key.
            memoryStream.WriteGuid(typedMessage.MessageKey);
            // The requested data type is written as one byte and comes back as the data source
            // argument.
            memoryStream.WriteByte(typedMessage.RequestedDataType);
            memoryStream.WriteUInt16(typedMessage.BusId);
            memoryStream.WriteUInt32(typedMessage.CanId);
            memoryStream.WriteInt32(typedMessage.NumberOfSamples);
            memoryStream.WriteByte((byte)typedMessage.Direction);
            memoryStream.WriteInt64(typedMessage.StartTime);
            memoryStream.WriteInt64(typedMessage.EndTime);

            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
        }
    }
}
