/*
 * A packet container that announces a stopped stream and carries its stop time. Type is set to the
 * constant text StreamStoppedMessage in the constructor rather than taken from the caller, so
 * handlers can branch on that exact string.
 */
using System;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts
{
    public class StreamStoppedMessage : IPacketContainer
    {
        public string DataSource { get; }
        public string SessionKey { get; }
        public string Type { get; }
        public string StreamName { get; }
        public DateTime StopTime { get; }

        public StreamStoppedMessage(string dataSource, string sessionKey, string streamName, DateTime stopTime)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
            StreamName = streamName;
            StopTime = stopTime;
            Type = "StreamStoppedMessage";
        }
    }
}
