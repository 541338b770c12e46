using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers
{
    /// <summary>
    /// Handles RowData packets for a data source and session.
    /// </summary>
    internal interface IRowDataPacketHandler : IDataPacketHandler<RowData>
    {
    }
}
