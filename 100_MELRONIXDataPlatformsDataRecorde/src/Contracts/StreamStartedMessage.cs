/*
 * A packet container that announces a started stream and carries its start time. Type is set to
 * the constant text StreamStartedMessage in the constructor rather than taken from the caller, so
 * handlers can branch on that exact string.
 */
using System;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts
{
    public class StreamStartedMessage : IPacketContainer
    {
        public string DataSource { get; }
        public string SessionKey { get; }
        public string Type { get; }
        public string StreamName { get; }
        public DateTime StartTime { get; }

        public StreamStartedMessage(string dataSource, string sessionKey, string streamName, DateTime startTime)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            StreamName = streamName;
            StartTime = startTime;
            Type = "StreamStartedMessage";
        }
    }
}
