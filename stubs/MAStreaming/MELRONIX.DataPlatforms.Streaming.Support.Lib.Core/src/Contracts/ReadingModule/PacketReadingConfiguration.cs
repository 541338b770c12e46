// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System.Collections.Generic;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule
{
    public class PacketReadingConfiguration : IPacketReadingConfiguration
    {
        public PacketReadingConfiguration(string streamApiDataSourceName, string dataRegexFilter, ReadingType readingType,
            IReadOnlyList<string> validDataStreams, bool includeMainStream = false, int readingTimeoutSeconds = 30,
            string sessionKey = null, LiveReadingType liveType = LiveReadingType.ReadingModeLive)
        {
            DataSource = streamApiDataSourceName;
            SessionIdentifierPattern = dataRegexFilter;
            ReadingType = readingType;
            Streams = validDataStreams;
            SessionKey = sessionKey;
            LiveType = liveType;
        }

        public string DataSource { get; }
        public string SessionIdentifierPattern { get; }
        public ReadingType ReadingType { get; }
        public IReadOnlyList<string> Streams { get; }
        public string SessionKey { get; }
        public LiveReadingType LiveType { get; }
    }
}
