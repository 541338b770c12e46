using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server for statistics of a parameter's channels over a duration from a start time.
    /// The session key travels as the message key.
    /// </summary>
    internal class PdaStatisticsRequestMessage : MessageBase
    {
        public PdaStatisticsRequestMessage(SessionKey sessionKey, string connectionString, string parameterIdentifier, IList<uint> channelIds,
            long startTimestamp, long duration, bool weighted, StatisticOption statisticOption)
            : base(MessageEntityType.PdaStatisticsRequestMessage, sessionKey)
        {
            ConnectionString = connectionString;
            ParameterIdentifier = parameterIdentifier;
            ChannelIds = channelIds;
            StartTimestamp = startTimestamp;
            Duration = duration;
            Weighted = weighted;
            StatisticOption = statisticOption;
        }

        public string ConnectionString { get; }

        public string ParameterIdentifier { get; }

        public IList<uint> ChannelIds { get; }

        public long StartTimestamp { get; }

        public long Duration { get; }

        public bool Weighted { get; }

        public StatisticOption StatisticOption { get; }
    }
}
