/*
 * Receives start and stop notices for streams and sessions. Starts give a session key and a stream
 * name, and a stream stop passes its packet container.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining
{
    internal interface ISessionCompletionMonitor
    {
        void OnStreamStarted(string sessionKey, string streamName);
        void OnStreamStopped(IPacketContainer packetContainer);
        void OnSessionStarted(string sessionKey, string streamName);
        void OnSessionStopped(string sessionKey);
    }
}
