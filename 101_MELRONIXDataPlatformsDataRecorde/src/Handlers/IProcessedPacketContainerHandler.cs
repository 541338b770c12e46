/*
 * Takes each handle result together with its originating packet, and raises RetryPacketsAvailable
 * with a list of packets to retry.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers
{
    internal interface IProcessedPacketContainerHandler : IHandler<(PacketContainerHandleResult result, IPacketContainer packet)>
    {
        event EventHandler<IReadOnlyList<IPacketContainer>> RetryPacketsAvailable;
    }
}
