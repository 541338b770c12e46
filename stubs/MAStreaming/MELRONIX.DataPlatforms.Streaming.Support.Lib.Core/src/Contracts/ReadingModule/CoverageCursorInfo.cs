// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule
{
    public class CoverageCursorInfo : ICoverageCursorInfo
    {
        public CoverageCursorInfo(ulong coverageCursorTime, string sessionKey, string dataSource)
        {
            CoverageCursorTime = coverageCursorTime;
            SessionKey = sessionKey;
            DataSource = dataSource;
        }

        public ulong CoverageCursorTime { get; }
        public string SessionKey { get; }
        public string DataSource { get; }
    }
}
