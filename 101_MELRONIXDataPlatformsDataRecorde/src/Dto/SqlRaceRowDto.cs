/*
 * DTO with data type "Row": raw bytes for a list of channel ids at a timestamp, with an interval
 * and no sample count.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

using System;
using System.Collections.Generic;
using Abstractions.Dto;

internal class SqlRaceRowDto : BaseSqlDto, ISqlRaceParameterDto
{
    public SqlRaceRowDto(
        IReadOnlyList<uint> channels,
        long timestamp,
        byte[] data,
        uint interval,
        string dataSource,
        string sessionKey) :
        base("Row", timestamp, dataSource, sessionKey)
    {
        Channels = channels;
        Data = data;
        Interval = interval;
    }


    public IReadOnlyList<uint> Channels { get; private set; }

    public byte[] Data { get; private set; }

    public uint Interval { get; }

    /// <summary>
    /// Data and Channels become empty arrays rather than null, so code reading them after dispose
    /// finds zero elements.
    /// </summary>
    protected override void Disposing()
    {
        Data = Array.Empty<byte>();
        Channels = Array.Empty<uint>();
    }
}
