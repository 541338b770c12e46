using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Handlers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Handlers;

/// <summary>
/// Raw CAN frames need no configuration: each packet is mapped at once.
/// </summary>
internal class RawCanDataHandler : IDataPacketHandler<RawCanData>
{
    private readonly IRawCanPacketToSqlRaceRawCanMapper rawCanMapper;

    public RawCanDataHandler(IRawCanPacketToSqlRaceRawCanMapper rawCanMapper)
    {
        this.rawCanMapper = rawCanMapper;
    }

    /// <summary>
    /// Returns exactly one dto per packet and an empty configuration list, not null, so raw CAN
    /// frames never produce configuration results.
    /// </summary>
    public PacketContainerHandleResult Handle(string dataSource, string sessionKey, RawCanData packet)
    {
        return new PacketContainerHandleResult(dataSource, sessionKey, new List<ConfigResult>(),
            new List<ISqlRaceDto> { rawCanMapper.Map(dataSource, sessionKey, packet) });
    }
}
