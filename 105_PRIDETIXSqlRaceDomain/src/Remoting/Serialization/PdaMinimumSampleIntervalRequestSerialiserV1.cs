/*
 * Encodes and decodes the V1 layout of a minimum-sample-interval request. The layout is a guid
 * key, a connection string, the parameter string, a 64-bit sample time, a subsampled-channels
 * flag, and a count-prefixed list of 32-bit channel ids. The entity type matches the earlier
 * layout, but the version constant differs, so each payload reaches the serializer whose field
 * order it was written with.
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
    internal sealed class PdaMinimumSampleIntervalRequestSerialiserV1 : IMessageSerializer, ISelectableSerializer
    {
        private const MessageVersion MessageVersion
            = (MessageVersion)MessageConstants.PDA_MINIMUM_SAMPLE_INTERVAL_REQUEST_VERSIONV1;

        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.PdaMinimumSampleIntervalRequest, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var ms = new MemoryStream(data.Message);

            var key = (SessionKey)ms.ReadGuid();
            // This string is the connection string, which the earlier layout omits; every later
            // field is shifted by it.
            var query = ms.ReadString();
            var parameter = ms.ReadString();
            var sampletime = ms.ReadInt64();
            var useSubsampledChannels = ms.ReadBoolean();
            var channelIdsCount = ms.ReadInt32();
            if (channelIdsCount < 0)
            {
                // Serialize writes a collection count, so a negative value marks a malformed
                // payload.
                throw new InvalidDataException("Channel id count cannot be negative.");
            }

            // Capacity is the smaller of the declared count and the remaining bytes over four. For
            // example, a count of 8 with 20 bytes left reserves 5. The loop still reads all 8.
            var channelIds = new List<uint>((int)System.Math.Min(channelIdsCount, (ms.Length - ms.Position) / sizeof(uint)));
            for (var i = 0; i < channelIdsCount; i++)
            {
                channelIds.Add(ms.ReadUInt32());
            }

            // The string read above fills the connection-string position that the earlier layout
            // leaves null.
            return new PdaMinimumSampleIntervalRequest(key, query, parameter, channelIds, sampletime, useSubsampledChannels);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var request = (PdaMinimumSampleIntervalRequest)message;
            using var ms = new MemoryStream();
            ms.WriteGuid(request.MessageKey);
            ms.WriteString(request.ConnectionString);
            ms.WriteString(request.ParameterIdentifier);
            ms.WriteInt64(request.SampleTime);
            ms.WriteBoolean(request.UseSubSampledChannels);
            ms.WriteInt32(request.ChannelIds.Count());
            foreach (var childId in request.ChannelIds)
            {
                ms.WriteUInt32(childId);
            }

            // The version written here is the same V1 constant the selector advertises.
            return new DataMessage(
                message.MessageKey, message.MessageType, (MessageVersion)MessageConstants.PDA_MINIMUM_SAMPLE_INTERVAL_REQUEST_VERSIONV1, ms.ToArray());
        }
    }
}
