/*
 * A monitor with a Start/Stop lifecycle that raises session started and finished events and
 * exposes the current session key.
 */
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;

internal interface ISqlRaceSessionWrapperMonitor
{
    event EventHandler SessionFinished;
    event EventHandler SessionStarted;
    SessionKey CurrentSessionKey { get; }
    
    void Start();
    
    void Stop();
}
