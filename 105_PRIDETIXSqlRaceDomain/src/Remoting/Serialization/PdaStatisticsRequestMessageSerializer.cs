/*
 * Converts a PDA statistics request to and from its version 1 byte layout: message key, parameter
 * identifier, channel count, each channel id, start timestamp, duration, and the statistic option
 * as an integer. Serialize and Deserialize must walk these fields in the same order, because the
 * body has no field tags and the reader finds each field only by consuming the ones before it. The
 * selector pairs the request entity type with the same version that Serialize stamps on the
 * outgoing DataMessage.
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
    internal class PdaStatisticsRequestMessageSerializer : IMessageSerializer, ISelectableSerializer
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
                // Rejects a negative count, or one larger than the number of four-byte values left
                // in the stream, before the list is sized; with 20 bytes left the limit is 20 / 4
                // = 5, so a count of 6 throws.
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

                // This layout carries no connection string or weighting flag, so null goes where
                // the V3 reader passes the connection string, and false goes where the V2 and V3
                // readers pass the flag.
                return new PdaStatisticsRequestMessage(sessionKey, null, parameterIdentifier, channelIds, startTimestamp, duration, false, statisticOption);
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
                return MessageVersion.Version1;
            }
        }
    }
}
