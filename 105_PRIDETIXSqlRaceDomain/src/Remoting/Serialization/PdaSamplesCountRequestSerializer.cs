/*
 * Converts a samples-count request to and from bytes in the version 5 layout: the session key
 * GUID, the parameter identifier string, the start and end Int64 times, then an Int32 channel
 * count followed by that many UInt32 channel ids. Serialize and Deserialize must keep this exact
 * field order, because nothing in the bytes marks where one field ends. This layout carries no
 * connection string, so a deserialized request gets null for it.
 */
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PdaSamplesCountRequestSerializer : IMessageSerializer, ISelectableSerializer
    {
        // Select proper message version
        public MessageVersion MessageVersion { get { return MessageVersion.Version5; } }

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

                // Gets the parameter identifier
                var connection = s.ReadString();

                // Gets the start of the time range
                var startTime = s.ReadInt64();

                // Gets the end of the time range
                var endTime = s.ReadInt64();

                // Gets the meta data for the channels we want samples for
                var channelCount = s.ReadInt32();
                // Rejects a negative count, or a count larger than the remaining bytes can hold.
                // For example, with 10 bytes left, 10 / 4 is 2 in integer division, so a count of
                // 3 throws here instead of reaching the List constructor or reading past the end.
                if (channelCount < 0 || channelCount > (s.Length - s.Position) / sizeof(uint))
                {
                    throw new InvalidDataException("Channel count does not match message length.");
                }
                var channelIds = new List<uint>(channelCount);
                for (int i = 0; i < channelCount; i++)
                {
                    channelIds.Add(s.ReadUInt32());
                }
                
                return new PdaSamplesCountRequest(sessionKey, null, connection, channelIds, startTime, endTime);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            var PdaSamplesCountRequestMessage = (PdaSamplesCountRequest)message;
            using (var s = new MemoryStream())
            {
                s.WriteGuid(PdaSamplesCountRequestMessage.MessageKey);
                s.WriteString(PdaSamplesCountRequestMessage.ParameterIdentifier);
                s.WriteInt64(PdaSamplesCountRequestMessage.StartTime);
                s.WriteInt64(PdaSamplesCountRequestMessage.EndTime);
                // The count goes ahead of the ids so the reader can size its list and check it
                // against the remaining length.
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
