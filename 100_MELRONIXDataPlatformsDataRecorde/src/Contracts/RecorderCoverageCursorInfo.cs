/*
 * Reports a coverage cursor time for a session in a data source; it is the payload of the
 * notifier's SessionCoverageCursorUpdated event.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts
{
    public class RecorderCoverageCursorInfo
    {
        public readonly ulong CoverageCursorTime;
        public readonly string SessionKey;
        public readonly string DataSource;
        
        public RecorderCoverageCursorInfo(ulong coverageCursorTime, string sessionKey, string dataSource)
        {
            CoverageCursorTime = coverageCursorTime;
            SessionKey = sessionKey;
            DataSource = dataSource;
        }
    }
}
