using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers
{
    /// <summary>
    /// Handles SynchroData packets for a data source and session.
    /// </summary>
    internal interface ISynchroDataPacketHandler : IDataPacketHandler<SynchroData>
    {
    }
}
