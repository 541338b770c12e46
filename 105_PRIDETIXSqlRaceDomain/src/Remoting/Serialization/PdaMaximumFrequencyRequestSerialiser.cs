/*
 * Encodes and decodes a maximum-frequency request as a byte payload. The fields are a guid key,
 * two strings, a subsampled-channels flag, and a count-prefixed list of 32-bit channel ids.
 * Serialize and Deserialize walk these fields in the same order, and the selector routes payloads
 * by entity type and version.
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
    internal sealed class PdaMaximumFrequencyRequestSerialiser : IMessageSerializer, ISelectableSerializer
    {
        private const MessageVersion MessageVersion
            = MessageConstants.PDA_MAXIMUM_FREQUENCY_REQUEST_VERSION;


        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.PdaMaximumFrequencyRequest, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var ms = new MemoryStream(data.Message);
            var key = (SessionKey)ms.ReadGuid();
            var query = ms.ReadString();
            var parameter = ms.ReadString();
            var useSubsampledChannels = ms.ReadBoolean();
            var channelIdsCount = ms.ReadInt32();
            // Serialize writes a collection count here, which is never negative, so a negative
            // value marks a corrupt payload and is rejected before anything is allocated.
            if (channelIdsCount < 0)
            {
                throw new InvalidDataException("Channel id count cannot be negative.");
            }

            // The starting capacity is the smaller of the declared count and the number of 4-byte
            // ids the unread bytes can hold. For example, a count of 1,000,000 with 40 bytes left
            // reserves room for 10. The loop still reads the full declared count.
            var channelIds = new List<uint>((int)System.Math.Min(channelIdsCount, (ms.Length - ms.Position) / sizeof(uint)));
            for (var i = 0; i < channelIdsCount; i++)
            {
                channelIds.Add(ms.ReadUInt32());
            }

            return new PdaMaximumFrequencyRequest(key, query, parameter, channelIds, useSubsampledChannels);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var request = (PdaMaximumFrequencyRequest)message;
            using var ms = new MemoryStream();
            ms.WriteGuid(request.MessageKey);
            ms.WriteString(request.ConnectionString);
            ms.WriteString(request.ParameterIdentifier);
            ms.WriteBoolean(request.UseSubSampledChannels);
            // This count prefix tells Deserialize how many ids follow. ChannelIds is enumerated
            // here and again in the loop below.
            ms.WriteInt32(request.ChannelIds.Count());
            foreach (var childId in request.ChannelIds)
            {
                ms.WriteUInt32(childId);
            }

            return new DataMessage(
                message.MessageKey, message.MessageType, MessageConstants.PDA_MAXIMUM_FREQUENCY_REQUEST_VERSION, ms.ToArray());
        }
    }
}
