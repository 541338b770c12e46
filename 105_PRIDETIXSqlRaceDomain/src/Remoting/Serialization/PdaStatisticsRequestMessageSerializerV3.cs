/*
 * Converts a PDA statistics request to and from the layout tagged Version21: message key,
 * connection string, parameter identifier, channel count and ids, start timestamp, duration,
 * statistic option and weighting flag. It is the Version19 layout with a connection string
 * inserted right after the key, so only the version tag keeps the layouts apart. Deserialize is
 * placed before Serialize here, but both follow the same field order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PdaStatisticsRequestMessageSerializerV3 : IMessageSerializer, ISelectableSerializer
    {
        public MessageVersion MessageVersion
        {
            get
            {
                return MessageVersion.Version21;
            }
        }

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.PdaStatisticsRequestMessage, this.MessageVersion);
            }
        }

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream s = new MemoryStream(data.Message))
            {
                SessionKey sessionKey = (SessionKey)s.ReadGuid();
                // Read second because Serialize writes it directly after the key; the other two
                // request readers pass null in this slot instead.
                string connectionString = s.ReadString();
                string parameterIdentifier = s.ReadString();

                int channelCount = s.ReadInt32();
                // With 12 bytes left after the count, the cap is 12 / 4 = 3 channels; a larger or
                // negative count throws InvalidDataException before any list capacity is reserved.
                if (channelCount < 0 || channelCount > (s.Length - s.Position) / sizeof(uint))
                {
                    throw new InvalidDataException("Channel count does not match the message length.");
                }

                List<uint> channelIds = new List<uint>(channelCount);

                for (int i = 0; i < channelCount; i++)
                {
                    channelIds.Add(s.ReadUInt32());
                }

                long startTimestamp = s.ReadInt64();
                long duration = s.ReadInt64();
                // Any integer is accepted and cast to the enum, including values the enum does not
                // name.
                StatisticOption statisticOption = (StatisticOption)s.ReadInt32();
                bool Weighted = s.ReadBoolean();

                return new PdaStatisticsRequestMessage(sessionKey, connectionString, parameterIdentifier, channelIds, startTimestamp, duration, Weighted, statisticOption);
            }
        }

        public DataMessage Serialize(MessageBase message)
        {
            PdaStatisticsRequestMessage messageTomessage = (PdaStatisticsRequestMessage)message;
            using (MemoryStream s = new MemoryStream())
            {
                s.WriteGuid(messageTomessage.MessageKey);
                s.WriteString(messageTomessage.ConnectionString);
                s.WriteString(messageTomessage.ParameterIdentifier);
                s.WriteInt32(messageTomessage.ChannelIds.Count);

                for (int i = 0; i < messageTomessage.ChannelIds.Count; i++)
                {
                    s.WriteUInt32(messageTomessage.ChannelIds[i]);
                }

                s.WriteInt64(messageTomessage.StartTimestamp);
                s.WriteInt64(messageTomessage.Duration);
                s.WriteInt32((int)messageTomessage.StatisticOption);
                s.WriteBoolean(messageTomessage.Weighted);

                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, s.ToArray());
            }
        }
    }
}
