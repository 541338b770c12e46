// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions
{
    public interface ISessionInfo
    {
        string SessionKey { get; }
        string Identifier { get; }
        string Type { get; }
        string DataSource { get; }
        uint Version { get; }
        bool Historical { get; }
        Dictionary<string, string> Details { get; }
        TimeSpan UtcOffset { get; }
        IReadOnlyList<string> AssociateSessionKeys { get; }
    }
}
