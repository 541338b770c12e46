/*
 * Sealed DTO with data type "Periodic": raw bytes for a list of channel ids at a timestamp, with
 * an interval and a sample count.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

using System;
using System.Collections.Generic;
using Abstractions.Dto;

internal sealed class SqlRacePeriodicDto : BaseSqlDto, ISqlRaceParameterDto
{
    public SqlRacePeriodicDto(
        IReadOnlyList<uint> channels,
        long timestamp,
        byte[] data,
        uint interval,
        int count,
        string dataSource,
        string sessionKey)
        : base("Periodic", timestamp, dataSource,
            sessionKey)
    {
        Channels = channels;
        Data = data;
        Interval = interval;
        Count = count;
    }

    public IReadOnlyList<uint> Channels { get; private set; }

    public byte[] Data { get; private set; }

    public uint Interval { get; }

    public int Count { get; }

    /// <summary>
    /// Both Data and Channels become empty arrays, never null, so code iterating them after dispose
    /// sees zero elements.
    /// </summary>
    protected override void Disposing()
    {
        Data = Array.Empty<byte>();
        Channels = Array.Empty<uint>();
    }
}
