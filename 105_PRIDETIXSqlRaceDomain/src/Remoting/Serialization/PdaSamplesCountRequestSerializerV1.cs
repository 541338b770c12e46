/*
 * Converts a samples-count request to and from bytes in the version 1 layout, which matches the
 * version 5 layout except that a connection string follows the session key GUID, ahead of the
 * parameter identifier. The order is the GUID, the connection string, the parameter identifier,
 * the start and end Int64 times, an Int32 channel count and that many UInt32 ids, and Serialize
 * and Deserialize must write and read in this same order. The selector pairs the shared entity
 * type with version 1, and that pairing is what sets this class apart from the version 5 one.
 */
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PdaSamplesCountRequestSerializerV1 : IMessageSerializer, ISelectableSerializer
    {
        // Select proper message version
        public MessageVersion MessageVersion { get { return MessageVersion.Version1; } }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.PdaSamplesCountRequest, MessageVersion); }
        }

        // Takes the bytes and converts them to an object we can use
        public MessageBase Deserialize(DataMessage data)
        {
            using (var s = new MemoryStream(data.Message))
            {
                // Gets the session key
                var sessionKey = (SessionKey)s.ReadGuid();

                // Gets the connection string
                var connectionString = s.ReadString();

                // Gets the parameter identifier
                var connection = s.ReadString();

                // Gets the start of the time range
                var startTime = s.ReadInt64();

                // Gets the end of the time range
                var endTime = s.ReadInt64();

                // Gets the meta data for the channels we want samples for
                var channelCount = s.ReadInt32();
                // A count that is negative or larger than the remaining bytes divided by four is
                // refused. With 12 bytes left, up to 3 ids pass, and a count of 4 throws
                // InvalidDataException.
                if (channelCount < 0 || channelCount > (s.Length - s.Position) / sizeof(uint))
                {
                    throw new InvalidDataException("Channel count does not match message length.");
                }
                var channelIds = new List<uint>(channelCount);
                for (int i = 0; i < channelCount; i++)
                {
                    channelIds.Add(s.ReadUInt32());
                }
                
                return new PdaSamplesCountRequest(sessionKey, connectionString, connection, channelIds, startTime, endTime);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var PdaSamplesCountRequestMessage = (PdaSamplesCountRequest)message;
            using (var s = new MemoryStream())
            {
                // The message key is written into the payload as well as into the DataMessage,
                // because Deserialize takes the session key from the payload.
                s.WriteGuid(PdaSamplesCountRequestMessage.MessageKey);
                s.WriteString(PdaSamplesCountRequestMessage.ConnectionString);
                s.WriteString(PdaSamplesCountRequestMessage.ParameterIdentifier);
                s.WriteInt64(PdaSamplesCountRequestMessage.StartTime);
                s.WriteInt64(PdaSamplesCountRequestMessage.EndTime);
                s.WriteInt32(PdaSamplesCountRequestMessage.ChannelIds.Count);
                foreach (var channelId in PdaSamplesCountRequestMessage.ChannelIds)
                {
                    s.WriteUInt32(channelId);
                }

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, s.ToArray());
            }
        }
    }
}
