/*
 * Contract with Start and Stop calls, events for when a session starts and finishes, and the key
 * of the current session.
 */
using System;
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    internal interface ISqlRaceSessionCoordinator
    {
        event EventHandler SessionStarted;
        event EventHandler SessionFinished;
        SessionKey CurrentSessionKey { get; }
        void Start();
        void Stop();
    }
}
