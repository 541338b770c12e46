using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    /// <summary>
    /// Writes the channels a session keeps in this process (function outputs of a remote or
    /// mounted session). They hold row data only, in the row data provider that the in-memory
    /// reader reads; the written time range is tracked here and nothing is persisted.
    /// </summary>
    internal sealed class InMemoryChannelDataWriter : IChannelDataWriter
    {
        /// <summary>
        /// The message every non-row write method throws, since these channels keep no periodic,
        /// sub-sampled, synchro, block or scalar data.
        /// </summary>
        private const string RowDataOnly = "In-memory channels hold row data only.";

        private readonly object locker = new object();
        private readonly Session session;
        private readonly IRowDataProvider rowDataProvider;
        private readonly IMemoryManager memoryManager;
        private long? sessionStartTime;
        private long? sessionEndTime;
        private bool disposed;

        public InMemoryChannelDataWriter(Session session, IRowDataProvider rowDataProvider, IMemoryManager memoryManager)
        {
            this.session = session;
            this.rowDataProvider = rowDataProvider;
            this.memoryManager = memoryManager;
            // Errors from the row data provider are raised again by this writer with itself as
            // sender; Dispose detaches the handler.
            this.rowDataProvider.OnAddChannelDataError += HandleOnAddChannelDataError;
        }

        public event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

        public event EventHandler<SessionStartTimeChangedEventArgs> OnSessionStartTimeChanged;

        public void AddPeriodicData(uint channelId, long sampleTimestamp, int sampleCount, byte[] data, bool notifyClient)
        {
            throw new NotSupportedException(RowDataOnly);
        }

        public void AddSubSampledData(uint channelId, long sampleTimestamp, int sampleCount, MinimumMaximumMeanFloat[] data)
        {
            throw new NotSupportedException(RowDataOnly);
        }

        public void AddSynchroData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data)
        {
            throw new NotSupportedException(RowDataOnly);
        }

        public void AddChannelData(uint channelId, ChannelDataBlock channelDataBlock)
        {
            throw new NotSupportedException(RowDataOnly);
        }

        public void AddScalarData(uint channelId, byte[] data)
        {
            throw new NotSupportedException(RowDataOnly);
        }

        public void AddRowData(long timestamp, IReadOnlyList<uint> channels, byte[] data, bool notifyClient)
        {
            // The time range only widens when the provider accepts the row, so a refused row
            // leaves it unchanged.
            if (rowDataProvider.TryAddRowData(timestamp, channels, data))
            {
                UpdateSessionTimestamps(timestamp, timestamp);
            }
        }

        public void AddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes, bool notifyClient)
        {
            // An empty timestamp array is skipped before the provider is called; Min and Max would
            // throw on it.
            if (timestamps.Length > 0 && rowDataProvider.TryAddRowData(channelId, timestamps, data, channelSizeInBytes))
            {
                UpdateSessionTimestamps(timestamps.Min(), timestamps.Max());
            }
        }

        public Action<long, byte[]> GetRowDataSink(IReadOnlyList<uint> channels)
        {
            return rowDataProvider.GetRowDataSink(channels);
        }

        public void ResetRowData(uint channelId)
        {
            rowDataProvider.ResetRowData(channelId);
        }

        /// <summary>
        /// Widens the written time range; a zero start is refused as with the session's own writer,
        /// and a start that moves earlier raises OnSessionStartTimeChanged.
        /// </summary>
        public void UpdateSessionTimestamps(long startTimestamp, long endTimestamp)
        {
            // Returning here also leaves the end unchanged, even when endTimestamp is non-zero.
            if (startTimestamp == 0)
            {
                return;
            }

            var startChanged = false;
            // Start and end change under one lock, so GetSessionTimeRange never sees one end
            // updated without the other.
            lock (locker)
            {
                if (!sessionStartTime.HasValue || startTimestamp < sessionStartTime.Value)
                {
                    sessionStartTime = startTimestamp;
                    startChanged = true;
                }

                if (!sessionEndTime.HasValue || endTimestamp > sessionEndTime.Value)
                {
                    sessionEndTime = endTimestamp;
                }
            }

            // The event is raised after the lock is released, so other threads reading the range
            // are not held up by the handlers.
            if (startChanged)
            {
                OnSessionStartTimeChanged?.Invoke(this, new SessionStartTimeChangedEventArgs { StartTime = startTimestamp });
            }
        }

        /// <summary>
        /// Row channels keep no time range of their own.
        /// </summary>
        public void UpdateChannelTimestamps(uint channelId, long startTimestamp, long endTimestamp)
        {
            UpdateSessionTimestamps(startTimestamp, endTimestamp);
        }

        public TimeRange? GetSessionTimeRange()
        {
            lock (locker)
            {
                // Null until the first accepted write has set both ends.
                return sessionStartTime.HasValue && sessionEndTime.HasValue ? new TimeRange(sessionStartTime.Value, sessionEndTime.Value) : null;
            }
        }

        /// <summary>
        /// In-memory data is not persisted, so releasing drops the session's slots.
        /// </summary>
        public void FlushAndRelease()
        {
            // Anything not yet read from these slots is lost, because nothing was written
            // elsewhere.
            memoryManager.ClearSlotsForSession(session.SessionContext);
        }

        public Task FlushAndRetain()
        {
            // There is nothing to write out; the data lives only in memory.
            return Task.CompletedTask;
        }

        public void FlushSessionTimestamps()
        {
            // The time range lives only in the fields above; the row data provider is what gets
            // flushed.
            rowDataProvider.Flush();
        }

        public void Dispose()
        {
            // A second Dispose does nothing, so the handler is detached only once.
            if (disposed)
            {
                return;
            }

            disposed = true;
            rowDataProvider.OnAddChannelDataError -= HandleOnAddChannelDataError;
        }

        private void HandleOnAddChannelDataError(object sender, AddChannelDataErrorEventArgs e)
        {
            OnAddChannelDataError.SafeInvoke(this, e);
        }
    }
}
