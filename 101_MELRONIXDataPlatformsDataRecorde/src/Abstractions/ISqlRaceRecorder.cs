/*
 * Public recorder module contract: it raises start and end events and exposes the key of the
 * current session.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    public interface ISqlRaceRecorder : IModule
    {
        public event EventHandler SessionStarted;

        public event EventHandler SessionEnded;

        SessionKey CurrentSessionKey { get; }
    }
}
