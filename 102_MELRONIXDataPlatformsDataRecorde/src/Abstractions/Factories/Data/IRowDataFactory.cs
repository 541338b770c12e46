using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MA.Streaming.OpenData;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;

/// <summary>
/// Converts a streamed RowDataPacket into the recorder's RowData.
/// </summary>
internal interface IRowDataFactory
{
    RowData Create(RowDataPacket packet);
}
