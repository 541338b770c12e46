using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers
{
    /// <summary>
    /// Handles ErrorData packets for a data source and session.
    /// </summary>
    internal interface IErrorDataPacketHandler : IDataPacketHandler<ErrorData>
    {
    }
}
