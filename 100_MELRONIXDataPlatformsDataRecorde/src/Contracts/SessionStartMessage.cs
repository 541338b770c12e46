/*
 * A packet container with no payload that marks a session start for a stream. Type is set to the
 * constant text SessionStartMessage in the constructor rather than taken from the caller.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts
{
    public class SessionStartMessage : IPacketContainer
    {
        public string DataSource { get; }
        public string SessionKey { get; }
        public string Type { get; }
        public string StreamName { get; }

        public SessionStartMessage(string dataSource, string sessionKey, string streamName)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            Type = "SessionStartMessage";
            StreamName = streamName;
        }
    }
}
