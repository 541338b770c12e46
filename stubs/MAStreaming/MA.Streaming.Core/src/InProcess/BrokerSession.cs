// Stand-in part of the stream broker (MA.Streaming.Core): a session as the in-process broker holds it.
using System;
using System.Collections.Generic;

namespace MA.Streaming.Core.InProcess
{
    /// <summary>
    /// A live session of a data source on the in-process broker.
    /// </summary>
    public class BrokerSession
    {
        public BrokerSession(string dataSource, string sessionKey, string identifier, string type, uint version,
            Dictionary<string, string> details, TimeSpan utcOffset, IReadOnlyList<string> associateSessionKeys)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            Identifier = identifier;
            Type = type;
            Version = version;
            Details = details;
            UtcOffset = utcOffset;
            AssociateSessionKeys = associateSessionKeys;
        }

        public string DataSource { get; }
        public string SessionKey { get; }
        public string Identifier { get; }
        public string Type { get; }
        public uint Version { get; }
        public Dictionary<string, string> Details { get; }
        public TimeSpan UtcOffset { get; }
        public IReadOnlyList<string> AssociateSessionKeys { get; }

        /// <summary>
        /// Set when the session has ended; an ended session is historical.
        /// </summary>
        public bool Historical { get; internal set; }
    }
}
