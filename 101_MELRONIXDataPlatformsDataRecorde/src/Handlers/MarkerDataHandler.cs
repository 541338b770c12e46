using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers;

/// <summary>
/// Markers and laps need no configuration: each packet is mapped at once.
/// </summary>
internal class MarkerDataHandler : IDataPacketHandler<MarkerData>
{
    private readonly IMarkerPacketToSqlRaceMarkerMapper markerMapper;

    public MarkerDataHandler(IMarkerPacketToSqlRaceMarkerMapper markerMapper)
    {
        this.markerMapper = markerMapper;
    }

    public PacketContainerHandleResult Handle(string dataSource, string sessionKey, MarkerData packet)
    {
        // The configuration list is always empty and there is exactly one DTO per packet. This
        // handler never returns a retry or rejected result, and an exception from the mapper
        // reaches the caller.
        return new PacketContainerHandleResult(dataSource, sessionKey, new List<ConfigResult>(),
            new List<ISqlRaceDto> { markerMapper.Map(dataSource, sessionKey, packet) });
    }
}
