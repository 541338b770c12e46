/*
 * Encodes and decodes the first layout of a minimum-sample-interval request. The layout is a guid
 * key, one string, a 64-bit sample time, a subsampled-channels flag, and a count-prefixed list of
 * 32-bit channel ids. It has no connection-string field. Serialize and Deserialize share this
 * field order, and the selector ties the layout to its version constant.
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
    internal sealed class PdaMinimumSampleIntervalRequestSerialiser : IMessageSerializer, ISelectableSerializer
    {
        private const MessageVersion MessageVersion
            = MessageConstants.PDA_MINIMUM_SAMPLE_INTERVAL_REQUEST_VERSION;

        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.PdaMinimumSampleIntervalRequest, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var ms = new MemoryStream(data.Message);

            var key = (SessionKey)ms.ReadGuid();
            var parameter = ms.ReadString();
            // With only one string in this layout, the sample time comes directly after the
            // parameter.
            var sampletime = ms.ReadInt64();
            var useSubsampledChannels = ms.ReadBoolean();
            var channelIdsCount = ms.ReadInt32();
            if (channelIdsCount < 0)
            {
                // A negative count cannot come from Serialize, which writes a collection count, so
                // the payload is rejected.
                throw new InvalidDataException("Channel id count cannot be negative.");
            }

            // The capacity is capped by remaining bytes over four. For example, a count of 10 with
            // 16 bytes left reserves 4 slots, and the loop still reads 10 ids.
            var channelIds = new List<uint>((int)System.Math.Min(channelIdsCount, (ms.Length - ms.Position) / sizeof(uint)));
            for (var i = 0; i < channelIdsCount; i++)
            {
                channelIds.Add(ms.ReadUInt32());
            }

            // This layout carries no connection string, so null is passed in that position.
            return new PdaMinimumSampleIntervalRequest(key, null, parameter, channelIds, sampletime,useSubsampledChannels);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var request = (PdaMinimumSampleIntervalRequest)message;
            using var ms = new MemoryStream();
            ms.WriteGuid(request.MessageKey);
            // ConnectionString is not written, so this payload differs from the V1 layout and must
            // be read with this version's Deserialize.
            ms.WriteString(request.ParameterIdentifier);
            ms.WriteInt64(request.SampleTime);
            ms.WriteBoolean(request.UseSubSampledChannels);
            ms.WriteInt32(request.ChannelIds.Count());
            foreach (var childId in request.ChannelIds)
            {
                ms.WriteUInt32(childId);
            }

            return new DataMessage(
                message.MessageKey, message.MessageType, MessageConstants.PDA_MINIMUM_SAMPLE_INTERVAL_REQUEST_VERSION, ms.ToArray());
        }
    }
}
