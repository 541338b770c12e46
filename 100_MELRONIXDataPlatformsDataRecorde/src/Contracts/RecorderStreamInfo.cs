/*
 * Identifies a stream by name within a session and data source; it is the payload of the
 * notifier's StreamStarted event.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts
{
    public class RecorderStreamInfo
    {
        public readonly string DataSource;
        public readonly string SessionKey;
        public readonly string StreamName;

        public RecorderStreamInfo(string dataSource, string sessionKey, string streamName)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            StreamName = streamName;
        }
    }
}
