/*
 * Accepts handle results as an IHandler, raises SessionStopped with a string, and offers ForceStop
 * so callers can end it directly.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    internal interface ISqlRaceDataCommitterBuffer : IHandler<PacketContainerHandleResult>
    {
        public event EventHandler<string> SessionStopped;

        void ForceStop();
    }
}
