/*
 * Turns recorder session info into a session wrapper that can then be started, updated and
 * force-stopped.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    internal interface ISqlRaceSessionWrapperFactory
    {
        ISqlRaceSessionWrapper Create(RecorderSessionInfo sessionInfo);
    }
}
