using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server for the shortest interval between samples of a parameter's channels around a sample time. The session key travels as the message key.
    /// </summary>
    internal class PdaMinimumSampleIntervalRequest : MessageBase
    {
        public PdaMinimumSampleIntervalRequest(SessionKey sessionKey, string connectionString, string parameterIdentifier, IEnumerable<uint> channelIds, long sampleTime, bool useSubSampledChannels)
            : base(MessageEntityType.PdaMinimumSampleIntervalRequest, sessionKey)
        {
            ConnectionString = connectionString;
            ParameterIdentifier = parameterIdentifier;
            ChannelIds = channelIds;
            SampleTime = sampleTime;
            UseSubSampledChannels = useSubSampledChannels;
        }

        public string ConnectionString { get; }

        public string ParameterIdentifier { get; }

        public IEnumerable<uint> ChannelIds { get; }

        public long SampleTime { get; }

        public bool UseSubSampledChannels { get; }
    }
}
