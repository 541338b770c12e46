/*
 * Encodes and decodes a minimum-frequency request. The layout is a guid key, two strings, a
 * subsampled-channels flag, and a count-prefixed list of 32-bit channel ids. The field order is
 * shared by Serialize and Deserialize, and the selector routes payloads by entity type and
 * version.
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
    internal sealed class PdaMinimumFrequencyRequestSerialiser : IMessageSerializer, ISelectableSerializer
    {
        private const MessageVersion MessageVersion
            = MessageConstants.PDA_MINIMUM_FREQUENCY_REQUEST_VERSION;

        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.PdaMinimumFrequencyRequest, MessageVersion);

        public MessageBase Deserialize(DataMessage data)
        {
            using var ms = new MemoryStream(data.Message);

            var key = (SessionKey)ms.ReadGuid();
            var query = ms.ReadString();
            var parameter = ms.ReadString();
            var useSubsampledChannels = ms.ReadBoolean();

            var channelIdsCount = ms.ReadInt32();
            // Serialize writes a collection count, so a negative value can only come from a
            // malformed payload and raises InvalidDataException.
            if (channelIdsCount < 0)
            {
                throw new InvalidDataException("Channel id count cannot be negative.");
            }

            // The reserved capacity never exceeds what the unread bytes can hold at four bytes per
            // id. For example, a count of 300 with 12 bytes left reserves 3. The loop still reads
            // the declared count.
            var channelIds = new List<uint>((int)System.Math.Min(channelIdsCount, (ms.Length - ms.Position) / sizeof(uint)));
            for (var i = 0; i < channelIdsCount; i++)
            {
                channelIds.Add(ms.ReadUInt32());
            }

            return new PdaMinimumFrequencyRequest(key,query, parameter, channelIds, useSubsampledChannels);
        }

        public DataMessage Serialize(MessageBase message)
        {
            var request = (PdaMinimumFrequencyRequest)message;
            using var ms = new MemoryStream();
            ms.WriteGuid(request.MessageKey);
            ms.WriteString(request.ConnectionString);
            ms.WriteString(request.ParameterIdentifier);
            ms.WriteBoolean(request.UseSubSampledChannels);
            // The length prefix precedes the ids so Deserialize can size its loop.
            ms.WriteInt32(request.ChannelIds.Count());
            foreach (var childId in request.ChannelIds)
            {
                ms.WriteUInt32(childId);
            }

            return new DataMessage(
                message.MessageKey, message.MessageType, MessageConstants.PDA_MINIMUM_FREQUENCY_REQUEST_VERSION, ms.ToArray());
        }
    }
}
