namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

/// <summary>
/// An error state change: the value written to the error's current or logged channel.
/// </summary>
internal class SqlRaceErrorDto : BaseSqlDto
{
    public SqlRaceErrorDto(uint channelId, long timestamp, byte[] data, string dataSource, string sessionKey)
        : base("Error", timestamp, dataSource, sessionKey)
    {
        ChannelId = channelId;
        Data = data;
    }

    public uint ChannelId { get; }

    public byte[] Data { get; }
}
