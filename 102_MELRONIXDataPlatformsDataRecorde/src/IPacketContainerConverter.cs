/*
 * Describes a handler of received packet DTOs that raises an event carrying a read-only batch of
 * packet containers once they are ready.
 */
using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

public interface IPacketContainerConverter : IHandler<IReceivedPacketDto>
{
    #region Event

    event EventHandler<IReadOnlyList<IPacketContainer>> PacketContainerReady;

    #endregion
}
