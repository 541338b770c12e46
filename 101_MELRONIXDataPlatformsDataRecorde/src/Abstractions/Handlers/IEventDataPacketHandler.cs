using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers
{
    /// <summary>
    /// Handles EventData packets for a data source and session.
    /// </summary>
    internal interface IEventDataPacketHandler : IDataPacketHandler<EventData>
    {
    }
}
