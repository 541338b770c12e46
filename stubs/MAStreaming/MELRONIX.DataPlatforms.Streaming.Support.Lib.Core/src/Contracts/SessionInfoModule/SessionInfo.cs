// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using System.Collections.Generic;
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule
{
    /// <summary>
    /// Snapshot of a broker session.
    /// </summary>
    public class SessionInfo : ISessionInfo
    {
        public SessionInfo(BrokerSession session)
        {
            SessionKey = session.SessionKey;
            Identifier = session.Identifier;
            Type = session.Type;
            DataSource = session.DataSource;
            Version = session.Version;
            Historical = session.Historical;
            Details = session.Details;
            UtcOffset = session.UtcOffset;
            AssociateSessionKeys = session.AssociateSessionKeys;
        }

        public string SessionKey { get; }
        public string Identifier { get; }
        public string Type { get; }
        public string DataSource { get; }
        public uint Version { get; }
        public bool Historical { get; }
        public Dictionary<string, string> Details { get; }
        public TimeSpan UtcOffset { get; }
        public IReadOnlyList<string> AssociateSessionKeys { get; }
    }
}
