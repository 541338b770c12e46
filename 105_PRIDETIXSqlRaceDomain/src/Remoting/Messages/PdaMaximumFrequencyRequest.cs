using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server for the highest sampling frequency of a parameter's channels. The session key travels as the message key.
    /// </summary>
    internal class PdaMaximumFrequencyRequest : MessageBase
    {
        public PdaMaximumFrequencyRequest(SessionKey sessionKey, string connectionString, string parameterIdentifier, IEnumerable<uint> channelIds, bool useSubSampledChannels)
            : base(MessageEntityType.PdaMaximumFrequencyRequest, sessionKey)
        {
            ConnectionString = connectionString;
            ParameterIdentifier = parameterIdentifier;
            ChannelIds = channelIds;
            UseSubSampledChannels = useSubSampledChannels;
        }

        public string ConnectionString { get; }

        public string ParameterIdentifier { get; }

        public IEnumerable<uint> ChannelIds { get; }

        public bool UseSubSampledChannels { get; }
    }
}
