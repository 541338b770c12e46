/*
 * Converts a PDA statistics request to and from the layout tagged Version19, which is the version
 * 1 field order with a Boolean weighting flag appended after the statistic option. Because the
 * flag comes last, a body in this layout starts exactly like a version 1 body, and the reader must
 * consume every earlier field in the written order before it reaches the flag. Serialize stamps
 * the same MessageVersion on the DataMessage that the selector advertises, so the two change
 * together.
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
    internal class PdaStatisticsRequestMessageSerializerV2 : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            PdaStatisticsRequestMessage messageTomessage = (PdaStatisticsRequestMessage)message;
            using (MemoryStream s = new MemoryStream())
            {
                s.WriteGuid(messageTomessage.MessageKey);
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

        public MessageBase Deserialize(DataMessage data)
        {
            using (MemoryStream s = new MemoryStream(data.Message))
            {
                SessionKey sessionKey = (SessionKey)s.ReadGuid();
                string parameterIdentifier = s.ReadString();

                int channelCount = s.ReadInt32();
                // Caps the count at the remaining bytes divided by four before the list is sized.
                // The timestamp, duration, option and flag are still in the stream at this point,
                // so the cap is loose rather than exact. A negative count is rejected too.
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
                StatisticOption statisticOption = (StatisticOption)s.ReadInt32();
                bool Weighted = s.ReadBoolean();

                // No connection string is in this layout, so null is passed where the V3 reader
                // passes one.
                return new PdaStatisticsRequestMessage(sessionKey, null, parameterIdentifier, channelIds, startTimestamp, duration, Weighted, statisticOption);
            }
        }

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.PdaStatisticsRequestMessage, this.MessageVersion);
            }
        }

        public MessageVersion MessageVersion
        {
            get
            {
                return MessageVersion.Version19;
            }
        }
    }
}
