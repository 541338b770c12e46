using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server for up to a number of samples of a parameter's channels from a start time,
    /// stepping in the given direction, and stopping at the end time when one is given. The session
    /// key travels as the message key.
    /// </summary>
    internal class PdaSampleRequestMessage : MessageBase
    {
        public PdaSampleRequestMessage(SessionKey sessionKey, string connectionString, string parameterIdentifier, IList<uint> channelIds,
            int maximumNumberOfSamples, long startTimestamp, long? endTimestamp, StepDirection stepDirection)
            : base(MessageEntityType.PdaSampleRequestMessage, sessionKey)
        {
            ConnectionString = connectionString;
            ParameterIdentifier = parameterIdentifier;
            ChannelIds = channelIds;
            MaximumNumberOfSamples = maximumNumberOfSamples;
            StartTimestamp = startTimestamp;
            EndTimestamp = endTimestamp;
            StepDirection = stepDirection;
        }

        public string ConnectionString { get; }

        public string ParameterIdentifier { get; }

        public IList<uint> ChannelIds { get; }

        public int MaximumNumberOfSamples { get; }

        public long StartTimestamp { get; }

        public long? EndTimestamp { get; }

        public StepDirection StepDirection { get; }
    }
}
