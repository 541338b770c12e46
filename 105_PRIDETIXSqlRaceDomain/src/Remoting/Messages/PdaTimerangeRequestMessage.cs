using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server for the time range of a parameter's channels. The session key travels as
    /// the message key.
    /// </summary>
    internal class PdaTimerangeRequestMessage : MessageBase
    {
        public PdaTimerangeRequestMessage(SessionKey sessionKey, string connectionString, string parameterIdentifier, IList<uint> channelIds)
            : base(MessageEntityType.PdaTimerangeRequestMessage, sessionKey)
        {
            ConnectionString = connectionString;
            ParameterIdentifier = parameterIdentifier;
            ChannelIds = channelIds;
        }

        public string ConnectionString { get; }

        public string ParameterIdentifier { get; }

        public IList<uint> ChannelIds { get; }
    }
}
