using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server for the longest interval between samples of a parameter's channels around a sample time. The session key travels as the message key.
    /// </summary>
    internal class PdaMaximumSampleIntervalRequest : MessageBase
    {
        public PdaMaximumSampleIntervalRequest(SessionKey sessionKey, string connectionString, string parameterIdentifier, IEnumerable<uint> channelIds, long sampleTime, bool useSubSampledChannels)
            : base(MessageEntityType.PdaMaximumSampleIntervalRequest, sessionKey)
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
