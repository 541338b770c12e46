// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions
{
    public interface IPacketReadingConfiguration
    {
        string DataSource { get; }

        /// <summary>
        /// Wildcard pattern ("*", "?") that session identifiers must match.
        /// </summary>
        string SessionIdentifierPattern { get; }

        ReadingType ReadingType { get; }

        /// <summary>
        /// Streams to read; null or empty reads every stream.
        /// </summary>
        IReadOnlyList<string> Streams { get; }

        string SessionKey { get; }

        LiveReadingType LiveType { get; }
    }
}
