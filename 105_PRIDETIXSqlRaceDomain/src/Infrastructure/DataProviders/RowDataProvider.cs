/*
 * Serves and accepts row-based channel data for one session by routing each request through a row
 * data cache, which hands out a store per channel for reading or writing. Channels are registered
 * through AddChannel only when their data source is RowData, and each RowChannel is given
 * delegates back into this provider, so it can ask for the sample count, coverage cursor and
 * change counter. Writes go through TryGetOrCreateRowDataStoreToWrite, which adds a row definition
 * from the registered channels the first time a store is missing. Failures are reported through
 * OnAddChannelDataError and a false result rather than exceptions. Successful adds widen a
 * provider-wide start/end window and bump the change counter, and ResetRowData clears a store
 * together with that window and the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Enumerators;
using System.Globalization;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal class RowDataProvider : IRowDataProvider
{
    private readonly Session session;
    /// <summary>
    /// Registered row channels keyed by channel id; filled only by AddChannel and read by
    /// GetChannel, ContainsChannel and AddRowDefinition.
    /// </summary>
    private readonly Dictionary<uint, ICacheChannel> channels;
    private readonly IRowDataCache rowDataCache;

    /// <summary>
    /// Earliest and latest timestamps accepted by TryAddRowData; startTime stays null until the
    /// first row, and endTime only has meaning once startTime has a value.
    /// </summary>
    private long? startTime;
    private long endTime;
    /// <summary>
    /// Handed to each RowChannel through GetCoverageCursor; changed only by SetCoverageCursor and
    /// set back to zero by ResetRowData.
    /// </summary>
    private long coverageCursor;
    public event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

    public RowDataProvider(IRowDataCache rowDataCache, Session session)
    {
        this.session = session;
        this.rowDataCache = rowDataCache;
        this.channels = new Dictionary<uint, ICacheChannel>();
    }

    /// <summary>
    /// Incremented once per row stored by TryAddRowData; rows written through a GetRowDataSink
    /// delegate leave it unchanged.
    /// </summary>
    private int DataChangedCounter { get; set; }

    public IRowDataCache RowDataCache { get { return rowDataCache; } }

    /// <summary>
    /// Returns at most one segment: none when the cache has no readable store, otherwise one
    /// spanning the requested range, built empty when the store yields no rows. The channel passed
    /// in is null if the id was never registered with AddChannel.
    /// </summary>
    public IList<DataSegmentBase> GetDataSegments(uint channelId, long startTimeStamp, long endTimeStamp)
    {
        var segments = new List<DataSegmentBase>();

        var rowDataStore = this.rowDataCache.GetRowDataStoreToRead(channelId);

        if (rowDataStore != null)
        {
            var channel = this.GetChannel(channelId);

            var rows = rowDataStore
                .GetChannelData(startTimeStamp, endTimeStamp, channelId);

            var segment = rows.Any() ?
                new RowDataSegment(channel, startTimeStamp, endTimeStamp, rows) :
                new RowDataSegment(channel, startTimeStamp, endTimeStamp);

            segments.Add(segment);
        }

        return segments;
    }

    public IEnumerable<RowStoreInformation> GetRowStoreInformationForTimeRange(TimeRange timeRange)
    {
        return rowDataCache.GetRowStoreInformationForTimeRange(timeRange);
    }

    /// <summary>
    /// The keys of the channel data are the row timestamps; with no store an empty list comes back.
    /// </summary>
    public IEnumerable<long> GetTimestampsForRow(uint channelId, TimeRange timeRange)
    {
        var rowDataStore = this.rowDataCache.GetRowDataStoreToRead(channelId);

        if (rowDataStore != null)
        {
            return rowDataStore.GetChannelData(timeRange.StartTime, timeRange.EndTime, channelId).Select(x => x.Key);
        }

        return new List<long>();
    }

    /// <summary>
    /// Returns an empty array when no store exists for the channel. Rows already held by the
    /// requestor are dropped by timestamp.
    /// </summary>
    public KeyValuePair<long, byte[]>[] GetDifferenceRowData(uint channelId, IEnumerable<long> timestampsOnRequestor, TimeRange timeRange)
    {
        var rowDataStore = this.rowDataCache.GetRowDataStoreToRead(channelId);

        if (rowDataStore == null)
        {
            return new KeyValuePair<long, byte[]>[0];
        }

        // Contains is evaluated against the requestor's sequence once per row, so a lazily built
        // sequence is enumerated again for each row.
        return rowDataStore.GetRows(timeRange.StartTime, timeRange.EndTime).Where(pair => !timestampsOnRequestor.Contains(pair.Key)).ToArray();
    }

    /// <summary>
    /// The channel ids in the container come from the store's cells, not from channelId, so a row
    /// shared by several channels reports all of them.
    /// </summary>
    public RowDataContainer GetRowData(uint channelId, TimeRange timeRange)
    {
        var rowDataStore = this.rowDataCache.GetRowDataStoreToRead(channelId);

        if (rowDataStore != null)
        {
            var rowData = rowDataStore.GetRows(timeRange.StartTime, timeRange.EndTime);
            var actualChannelIds = rowDataStore.RowCells.Select(x => x.ChannelId).ToList();
            return new RowDataContainer(actualChannelIds, rowData);
        }
        else
        {
            // create empty data
            var bytes = new byte[1];
            // With no store, a placeholder is returned instead of an empty container: channel id 0
            // and one row at timestamp 0 holding a single zero byte.
            var empty = new List<uint>();
            empty.Add(0);
            var rowData = new KeyValuePair<long, byte[]>(0, bytes);
            var rows = new List<KeyValuePair<long, byte[]>> { rowData };
            return new RowDataContainer(empty, rows);
        }
    }

    public IEnumerable<RowStoreInformation> GetRowStores()
    {
        return this.rowDataCache.GetRowStoreInformation();
    }

    /// <summary>
    /// Null means the channel has no readable store, which callers can tell apart from a real
    /// range.
    /// </summary>
    public TimeRange? GetTimeRange(uint channelId)
    {
        var rowDataStore = this.rowDataCache.GetRowDataStoreToRead(channelId);
            
        if (rowDataStore == null)
        {
            return null;
        }

        return rowDataStore.GetTimeRange();
    }

    /// <summary>
    /// Non-RowData channels are logged and ignored; an id that is already registered keeps its
    /// existing RowChannel.
    /// </summary>
    public void AddChannel(IChannel channel)
    {
        if (channel.DataSource != ChannelDataSourceType.RowData)
        {
            Log.Debug(this.session.Key, "Only channels of type ChannelDataSourceType.RowData can be added to the RowDataProvider");
            return;
        }

        if (!this.ContainsChannel(channel.Id))
        {
            // Method groups are passed so the RowChannel can query this provider's current sample
            // count, coverage cursor and change counter whenever it needs them.
            this.channels[channel.Id] = new RowChannel(
                channel,
                this.session.SessionContext,
                this.GetSampleCount,
                this.GetCoverageCursor,
                this.GetDataChangedCounter);
        }
    }

    private long GetCoverageCursor()
    {
        return this.coverageCursor;
    }

    /// <summary>
    /// Zero when the channel has no readable store.
    /// </summary>
    private long GetSampleCount(ICacheChannel channel)
    {
        var rowDataStore = this.rowDataCache.GetRowDataStoreToRead(channel.Id);
        if (rowDataStore != null)
        {
            return rowDataStore.GetSampleCount();
        }

        return 0;
    }

    public void Flush()
    {
        this.rowDataCache?.Flush();
    }

    public ICacheChannel GetChannel(uint channelId)
    {
        ICacheChannel channel;
        this.channels.TryGetValue(channelId, out channel);
        return channel;
    }

    public bool ContainsChannel(uint channelId)
    {
        return this.channels.ContainsKey(channelId);
    }

    /// <summary>
    /// Without a store the requested bounds come back unchanged; otherwise the store's
    /// ExtendRangeToEncompassingTimestamps computes the result.
    /// </summary>
    public TimeRange GetExtendedRange(uint channelId, long startTimestamp, long endTimestamp)
    {
        var rowDataStore = this.rowDataCache.GetRowDataStoreToRead(channelId);

        if (rowDataStore == null)
        {
            return new TimeRange(startTimestamp, endTimestamp);
        }

        return rowDataStore.ExtendRangeToEncompassingTimestamps(startTimestamp, endTimestamp);
    }

    public void SetCoverageCursor(long cursorValue)
    {
        this.coverageCursor = cursorValue;
    }

    public Action<long, byte[]> GetRowDataSink(IReadOnlyList<uint> channelIds)
    {
        //Assume channelIds.Count > 0
        // The store is created on first use from the registered channels; the returned
        // delegate writes straight into the store without size checks or range updates.
        // When no store can be made, the error event is raised and the rows are dropped.
        if (!TryGetOrCreateRowDataStoreToWrite(channelIds, out var rowDataStore))
        {
            return (timestamp, data) => { };
        }

        // Unlike TryAddRowData, no copy of the caller's buffer is made here.
        return rowDataStore.Add;
    }

    /// <summary>
    /// Only the first channel id locates the store; the full list matters only when a definition
    /// has to be created. A length mismatch raises the error event and returns false.
    /// </summary>
    public bool TryAddRowData(long timestamp, IReadOnlyList<uint> channelIds, byte[] data)
    {
        if (!TryGetOrCreateRowDataStoreToWrite(channelIds, out var rowDataStore))
        {
            return false;
        }

        // Validation comes before the copy, so rows with the wrong length are never stored.
        if (rowDataStore.ValidateDataLength(timestamp, data.Length))
        {
            // add a new reference
            var dataCopy = new byte[data.Length];
            // The stored row is a fresh array, so the caller may reuse data afterwards without
            // changing what was stored.
            Buffer.BlockCopy(data, 0, dataCopy, 0, dataCopy.Length);
            rowDataStore.Add(timestamp, dataCopy);

            UpdateRowDataTimerange(timestamp);
            this.DataChangedCounter++;
        }
        else
        {
            // The message sets the incoming length against the store's expected row size and lists
            // both the incoming and the stored cell ids.
            var args = new AddChannelDataErrorEventArgs
            {
                ChannelDataSource = ChannelDataSourceType.RowData,
                SessionKey = session.Key,
                ChannelId = channelIds[0],
                Message = string.Format(
                    "Session {0}, row data being added ({1}) not of the expected size ({2}). Data rowDataCells ({3}), Store rowDataCells ({4}), timestamp is {5}.",
                    this.session.Key,
                    data.Length,
                    rowDataStore.Definition.RowSizeInBytes,
                    string.Join(",", channelIds.Select(x => x.ToString(CultureInfo.InvariantCulture))),
                    string.Join(",", rowDataStore.Definition.RowDataCells.Select(x => x.ChannelId.ToString(CultureInfo.InvariantCulture))),
                    timestamp)
            };
            this.OnAddChannelDataError.SafeInvoke(this, args);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Splits a packed buffer into one row per timestamp for a single-channel store: with 3
    /// timestamps and channelSizeInBytes 4, the rows come from bytes 0-3, 4-7 and 8-11. data must
    /// hold at least count * channelSizeInBytes bytes, or BlockCopy throws.
    /// </summary>
    public bool TryAddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes)
    {
        var channelIds = new[] { channelId };
        if (!TryGetOrCreateRowDataStoreToWrite(channelIds, out var rowDataStore))
        {
            return false;
        }

        var count = timestamps.Length;
        for (var i = 0; i < count; i++)
        {
            var timestamp = timestamps[i];
            var itemData = new byte[channelSizeInBytes];

            Buffer.BlockCopy(data, i * channelSizeInBytes, itemData, 0, channelSizeInBytes);

            // A failed check ends the loop and returns false, but rows added on earlier iterations
            // stay in the store.
            if (rowDataStore.ValidateDataLength(timestamp, itemData.Length))
            {
                rowDataStore.Add(timestamp, itemData);
                this.UpdateRowDataTimerange(timestamp);
                this.DataChangedCounter++;
            }
            else
            {
                var args = new AddChannelDataErrorEventArgs
                {
                    ChannelDataSource = ChannelDataSourceType.RowData,
                    SessionKey = session.Key,
                    ChannelId = channelIds[0],
                    Message = string.Format(
                        "Session {0}, row data being added ({1}) not of the expected size ({2}). Data rowDataCells ({3}), Store rowDataCells ({4}), timestamp is {5}.",
                        this.session.Key,
                        data.Length,
                        rowDataStore.Definition.RowSizeInBytes,
                        string.Join(",", channelIds.Select(x => x.ToString(CultureInfo.InvariantCulture))),
                        string.Join(",", rowDataStore.Definition.RowDataCells.Select(x => x.ChannelId.ToString(CultureInfo.InvariantCulture))),
                        timestamp)
                };
                this.OnAddChannelDataError.SafeInvoke(this, args);
                return false;
            }
        }

        return true;
    }

    private int GetDataChangedCounter()
    {
        return this.DataChangedCounter;
    }

    /// <summary>
    /// Widens the window by one timestamp. The first row sets both ends, and a later row moves at
    /// most one end. For rows at 10, 5 and 20 the window goes 10..10, then 5..10, then 5..20.
    /// </summary>
    private void UpdateRowDataTimerange(long rowTimestamp)
    {
        if (this.startTime.HasValue)
        {
            if (rowTimestamp > this.endTime)
            {
                this.endTime = rowTimestamp;
            }
            else if (rowTimestamp < this.startTime)
            {
                this.startTime = rowTimestamp;
            }
        }
        else
        {
            this.startTime = rowTimestamp;
            this.endTime = rowTimestamp;
        }
    }

    /// <summary>
    /// Ids that are not registered are logged and skipped, so a definition can be built from only
    /// some of the requested channels. When none are registered no definition is added, and
    /// TryGetOrCreateRowDataStoreToWrite then finds no store.
    /// </summary>
    public void AddRowDefinition(IReadOnlyList<uint> channelIds)
    {
        var channelsList = new List<ICacheChannel>();
        foreach (var channelId in channelIds)
        {
            if (channels.TryGetValue(channelId, out var channel))
                channelsList.Add(channel);
            else Log.Debug(session.Key, "ChannelId {0} has not yet been added to RowDataProvider for Session {1}", channelId, session.Key);
        }

        if (channelsList.Count != channelIds.Count)
        {
            Log.Debug(session.Key, "ChannelIds passed do not match RowData channels within the session.");
        }

        if (channelsList.Any())
        {
            rowDataCache.AddDefinition(channelsList);
        }
    }

    public void AddRowDefinition(IList<RowDataCell> rowDataCells)
    {
        rowDataCache.AddDefinition(rowDataCells);
    }

    /// <summary>
    /// Resets the channel's store, then the provider-wide time window and coverage cursor, which
    /// are shared by every store; DataChangedCounter is kept. Nothing changes when there is no
    /// writable store.
    /// </summary>
    public void ResetRowData(uint channelId)
    {
        var rowDataStore = rowDataCache.GetRowDataStoreToWrite(channelId);
        if (rowDataStore == null)
        {
            return;
        }

        rowDataStore.Reset();
        this.startTime = null;
        this.endTime = 0;
        this.coverageCursor = 0;
    }


    #region IDisposable

    public void Dispose()
    {
        Dispose(true);
    }

    #region Fields

    private bool disposed;

    #endregion

    /// <summary>
    /// The disposed flag turns repeat calls into no-ops, so the cache is disposed and the channel
    /// map emptied only once.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }
        this.disposed = true;
        if (disposing)
        {
            rowDataCache.SafeDispose();
            channels.Clear();
        }
    }

    /// <summary>
    /// Looks up the writable store by the first channel id only, so the list must be non-empty and
    /// start with the id the store is keyed by. On a miss it adds a definition from the registered
    /// channels and looks again; a second miss raises OnAddChannelDataError and returns false.
    /// </summary>
    private bool TryGetOrCreateRowDataStoreToWrite(
        IReadOnlyList<uint> channelIds,
        out IRowDataStore rowDataStore)
    {
        var id = channelIds[0];
        rowDataStore = rowDataCache.GetRowDataStoreToWrite(id);

        if (rowDataStore != null)
        {
            return true;
        }

        AddRowDefinition(channelIds);
        rowDataStore = rowDataCache.GetRowDataStoreToWrite(id);

        if (rowDataStore != null)
        {
            return true;
        }

        var args = new AddChannelDataErrorEventArgs
        {
            ChannelDataSource = ChannelDataSourceType.RowData,
            ChannelId = id,
            SessionKey = session.Key,
            Message = $"Cannot add row data to session [{session.Key}] for channel IDs [{string.Join(", ", channelIds.Select((uint c) => c.ToString(CultureInfo.InvariantCulture)))}], ChannelId [{id}] not found"
        };
        OnAddChannelDataError.SafeInvoke(this, args);
        return false;

    }

    #endregion
}
