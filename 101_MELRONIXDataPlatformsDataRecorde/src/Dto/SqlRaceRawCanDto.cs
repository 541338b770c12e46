namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

/// <summary>
/// One raw CAN frame as it is stored in the session.
/// </summary>
internal class SqlRaceRawCanDto : BaseSqlDto
{
    public SqlRaceRawCanDto(long timestamp, byte canType, ushort canBus, uint canId, byte[] payload, string dataSource, string sessionKey)
        : base("RawCan", timestamp, dataSource, sessionKey)
    {
        CanType = canType;
        CanBus = canBus;
        CanId = canId;
        Payload = payload;
    }

    public byte CanType { get; }

    public ushort CanBus { get; }

    public uint CanId { get; }

    public byte[] Payload { get; }
}
