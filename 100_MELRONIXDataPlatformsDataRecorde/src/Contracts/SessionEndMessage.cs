/*
 * A packet container with no payload that marks a session end for a stream. Type is set to the
 * constant text SessionEndMessage in the constructor rather than taken from the caller.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts
{
    public class SessionEndMessage : IPacketContainer
    {
        public string DataSource { get; }
        public string SessionKey { get; }
        public string Type { get; }
        public string StreamName { get; }

        public SessionEndMessage(string dataSource, string sessionKey, string streamName)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            Type = "SessionEndMessage";
            StreamName = streamName;
        }
    }
}
