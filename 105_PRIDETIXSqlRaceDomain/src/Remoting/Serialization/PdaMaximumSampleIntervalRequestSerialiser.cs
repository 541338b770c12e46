/*
 * Encodes and decodes a maximum-sample-interval request. The layout is a guid key, two strings, a
 * 64-bit sample time, a subsampled-channels flag, and a count-prefixed list of 32-bit channel ids.
 * Deserialize reads the fields in exactly the order Serialize writes them, and the selector routes
 * payloads by entity type and version.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PdaMaximumSampleIntervalRequestSerialiser : IMessageSerializer, ISelectableSerializer
    {
        private const MessageVersion MessageVersion
             = MessageConstants.PDA_MAXIMUM_SAMPLE_INTERVAL_REQUEST_VERSION;

        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.PdaMaximumSampleIntervalRequest, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var ms = new MemoryStream(data.Message);
            var key = (SessionKey)ms.ReadGuid();
            var query = ms.ReadString();
            var parameter = ms.ReadString();
            // The sample time sits between the parameter string and the flag, the same position
            // Serialize gives it.
            var sampletime = ms.ReadInt64();
            var useSubsampledChannels = ms.ReadBoolean();
            var channelIdsCount = ms.ReadInt32();
            // A negative count cannot be produced by Serialize, which writes a collection count,
            // so the payload is rejected as invalid.
            if (channelIdsCount < 0)
            {
                throw new InvalidDataException("Channel id count cannot be negative.");
            }

            // The capacity is capped by the remaining bytes divided by four. For example, a
            // declared count of 5 with 8 bytes left reserves 2 slots, while the loop still runs 5
            // times.
            var channelIds = new List<uint>((int)System.Math.Min(channelIdsCount, (ms.Length - ms.Position) / sizeof(uint)));
            for (var i = 0; i < channelIdsCount; i++)
            {
                channelIds.Add(ms.ReadUInt32());
            }

            return new PdaMaximumSampleIntervalRequest(key, query, parameter, channelIds, sampletime, useSubsampledChannels);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var request = (PdaMaximumSampleIntervalRequest)message;
            using var ms = new MemoryStream();
            ms.WriteGuid(request.MessageKey);
            ms.WriteString(request.ConnectionString);
            ms.WriteString(request.ParameterIdentifier);
            ms.WriteInt64(request.SampleTime);
            ms.WriteBoolean(request.UseSubSampledChannels);
            // The id list is prefixed by its length so the reader knows where the payload ends.
            ms.WriteInt32(request.ChannelIds.Count());
            foreach (var childId in request.ChannelIds)
            {
                ms.WriteUInt32(childId);
            }

            return new DataMessage(
                message.MessageKey, message.MessageType, MessageVersion, ms.ToArray());
        }
    }
}
