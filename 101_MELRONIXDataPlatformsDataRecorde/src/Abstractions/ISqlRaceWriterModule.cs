/*
 * A writer module exposing one handler that takes a whole batch of handle results, so callers pass
 * lists rather than single results.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    internal interface ISqlRaceWriterModule : IModule
    {
        IHandler<IReadOnlyList<PacketContainerHandleResult>> PacketContainerHandler { get; }
    }
}
