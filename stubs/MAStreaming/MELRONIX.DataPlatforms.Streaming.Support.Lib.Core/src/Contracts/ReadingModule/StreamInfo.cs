// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule
{
    public class StreamInfo : IStreamInfo
    {
        public StreamInfo(string dataSource, string sessionKey, string stream)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            Stream = stream;
        }

        public string DataSource { get; }
        public string SessionKey { get; }
        public string Stream { get; }
    }
}
