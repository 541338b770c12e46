/*
 * Lifecycle wrapper around a client session: Start it, Update it with new session info, record
 * child associates and coverage, and ForceStop it. SessionStopped carries a string, and
 * SessionEnded exposes a bool.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session
{
    internal interface ISqlRaceSessionWrapper
    {
        event EventHandler<string> SessionStopped;

        bool SessionEnded { get; }

        IClientSessionWrapper ClientSessionWrapper { get; }

        void Start();

        void ForceStop();

        void Update(RecorderSessionInfo newSessionInfo);

        void UpdateAssociates(string associateIdentifier, int associateVersion, string associateGroup, SessionKey childSessionKey);

        void UpdateCoverageCursor(RecorderCoverageCursorInfo recorderCoverageCursorInfo);
    }
}
