using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server how many samples a parameter's channels hold between two times. The session
    /// key travels as the message key.
    /// </summary>
    internal class PdaSamplesCountRequest : MessageBase
    {
        public PdaSamplesCountRequest(SessionKey sessionKey, string connectionString, string parameterIdentifier, IList<uint> channelIds, long startTime, long endTime)
            : base(MessageEntityType.PdaSamplesCountRequest, sessionKey)
        {
            ConnectionString = connectionString;
            ParameterIdentifier = parameterIdentifier;
            ChannelIds = channelIds;
            StartTime = startTime;
            EndTime = endTime;
        }

        public string ConnectionString { get; }

        public string ParameterIdentifier { get; }

        public IList<uint> ChannelIds { get; }

        public long StartTime { get; }

        public long EndTime { get; }
    }
}
