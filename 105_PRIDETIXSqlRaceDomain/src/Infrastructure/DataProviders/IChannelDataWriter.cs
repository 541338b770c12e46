/*
 * A disposable writer of channel data in several shapes: periodic, sub-sampled, synchro, row,
 * scalar and whole ChannelDataBlock inputs. It also updates session and channel timestamps. Every
 * Add method returns void, so errors and session start-time changes reach callers only through the
 * two events.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData;
using PRIDETIX.SqlRace.Domain.Infrastructure.Synchro;
using PRIDETIX.SqlRace.Domain.Serialization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal interface IChannelDataWriter : IDisposable
{
    event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

    event EventHandler<SessionStartTimeChangedEventArgs> OnSessionStartTimeChanged;

    void AddPeriodicData(uint channelId, long sampleTimestamp, int sampleCount, byte[] data, bool notifyClient);

    void AddSubSampledData(uint channelId, long sampleTimestamp, int sampleCount, MinimumMaximumMeanFloat[] data);

    void AddSynchroData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data);

    void AddChannelData(uint channelId, ChannelDataBlock channelDataBlock);

    /// <summary>
    /// Row data arrives either as one timestamp across many channels, or as many timestamps for one
    /// channel with a per-channel byte size.
    /// </summary>
    void AddRowData(long timestamp, IReadOnlyList<uint> channels, byte[] data, bool notifyClient);

    void AddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes, bool notifyClient);

    void AddScalarData(uint channelId, byte[] data);

    void UpdateSessionTimestamps(long startTimestamp, long endTimestamp);

    void UpdateChannelTimestamps(uint channelId, long startTimestamp, long endTimestamp);

    void FlushAndRelease();

    TimeRange? GetSessionTimeRange();

    /// <summary>
    /// Returns a Task, whereas FlushAndRelease is synchronous.
    /// </summary>
    Task FlushAndRetain();

    void FlushSessionTimestamps();

    Action<long, byte[]> GetRowDataSink(IReadOnlyList<uint> channels);

    void ResetRowData(uint channelId);
}
