namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

using System;
using Abstractions.Dto;

/// <summary>
/// Unlike row and periodic records, a synchro record belongs to exactly one channel.
/// </summary>
internal class SqlRaceSynchroDto : BaseSqlDto, ISqlRaceSynchroDto
{
    public SqlRaceSynchroDto(
        uint channelId,
        long timestamp,
        byte numberOfSamples,
        uint deltaScale,
        byte[] data,
        string dataSource,
        string sessionKey) :
        base("Synchro", timestamp, dataSource, sessionKey)
    {
        NumberOfSamples = numberOfSamples;
        DeltaScale = deltaScale;
        Data = data;
        ChannelId = channelId;
    }

    /// <summary>
    /// Identifier of the parameter to which this Synchro event belongs.
    /// </summary>
    public uint ChannelId { get; }

    /// <summary>
    /// Number of samples contained in this event. Must be between 1 and 255 inclusive.
    /// </summary>
    public byte NumberOfSamples { get; }

    /// <summary>
    /// Raw value of the Delta Scale parameter of this Synchro.
    /// </summary>
    public uint DeltaScale { get; }

    /// <summary>
    /// Raw sample data for this event. Length and format is determined by the type of the channel to which this Synchro relates. 
    /// </summary>
    public byte[] Data { get; private set; }

    /// <summary>
    /// Only Data is released. ChannelId, NumberOfSamples and DeltaScale keep their values after
    /// disposal.
    /// </summary>
    protected override void Disposing()
    {
        Data = Array.Empty<byte>();
    }
}
