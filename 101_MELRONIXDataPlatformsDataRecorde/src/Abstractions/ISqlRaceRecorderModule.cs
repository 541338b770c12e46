/*
 * Internal counterpart of the public recorder contract, with SessionStopped in place of
 * SessionEnded and the same current-key property.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    internal interface ISqlRaceRecorderModule : IModule
    {
        public event EventHandler SessionStarted;

        public event EventHandler SessionStopped;

        SessionKey CurrentSessionKey { get; }
    }
}
