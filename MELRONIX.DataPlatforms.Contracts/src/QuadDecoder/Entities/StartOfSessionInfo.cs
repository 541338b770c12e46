using System;

namespace MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities
{
    /// <summary>
    /// Marks where the data of a session begins.
    /// </summary>
    public class StartOfSessionInfo : IMessageBlockInfo
    {
        public StartOfSessionInfo(string dataSource, string sessionKey, DateTimeOffset timestampEpoch)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            TimestampEpoch = timestampEpoch;
        }

        public string DataSource { get; }

        public string SessionKey { get; }

        /// <summary>
        /// The validated start-of-session block carries only the data source and session key, not
        /// this time.
        /// </summary>
        public DateTimeOffset TimestampEpoch { get; }
    }
}
