namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Common;
    using Domain.Extensions;
    using Domain.Serialization;
    using Extensions;
    using Infrastructure.Interfaces;
    using Infrastructure.SubSampledData;
    using Infrastructure.Synchro;
    using Repositories.Sessions;

    /// <summary>
    /// Writes data to a session, keeping track of the start and end timestamps of the session.
    /// Also keeps track of whether the session metadata is dirty.
    /// </summary>
    /// <remarks>
    /// All data is cached in-memory and only committed to persistence when desired.
    /// </remarks>
    internal class ChannelDataWriter : IChannelDataWriter, ISessionMetaData
    {
        /// <summary>
        /// Data is persisted when the session end time has advanced more than this past the last
        /// written end time, so a live session writes metadata at most about twice a second of data
        /// time rather than on every packet.
        /// </summary>
        private const long SessionEndTimeMaxDeltaNs = 500000000; // .5 seconds in ns
        private readonly ISessionContext sessionContext;
        private readonly Domain.Session session;
        private readonly IPeriodicDataProvider periodicDataProvider;
        private readonly IRowDataProvider rowDataProvider;
        private readonly ISynchroDataProvider synchroDataProvider;
        private readonly ISubSampledDataProvider subSampledDataProvider;
        private readonly IMemoryManager memoryManager;
        private readonly ISessionMetaDataDal sessionMetaDataDal;
        private readonly IScalarDataProvider scalarDataProvider;
        private long? sessionStartTime;
        private long? sessionEndTime;
        private long lastWrittenEndTime;

        /// <summary>
        /// Constructor of ChannelDataWriter.
        /// </summary>
        /// <param name="session">The session result containing various information about the session.</param>
        /// <param name="periodicDataProvider">The provider for periodic data.</param>
        /// <param name="rowDataProvider">The provider for row based data.</param>
        /// <param name="synchroDataProvider">The provider for synchro data.</param>
        /// <param name="subSampledDataProvider">The provider for subSampled data.</param>
        /// <param name="memoryManager">The memory manager to use.</param>
        /// <param name="sessionMetaDataDal">The session to read/write meta data from/to.</param>
        /// <param name="scalarDataProvider">The provide for scalar data</param>
        public ChannelDataWriter(Domain.Session session,
                                 IPeriodicDataProvider periodicDataProvider,
                                 IRowDataProvider rowDataProvider,
                                 ISynchroDataProvider synchroDataProvider,
                                 ISubSampledDataProvider subSampledDataProvider,
                                 IMemoryManager memoryManager,
                                 ISessionMetaDataDal sessionMetaDataDal,
                                 IScalarDataProvider scalarDataProvider)
        {
            // The session context is taken from the session, so the memory manager calls in flush,
            // release and dispose always address the same session this writer was built for.
            this.sessionContext = session.SessionContext;
            this.session = session;
            this.periodicDataProvider = periodicDataProvider;
            this.rowDataProvider = rowDataProvider;
            this.synchroDataProvider = synchroDataProvider;
            this.subSampledDataProvider = subSampledDataProvider;
            this.scalarDataProvider = scalarDataProvider;

            // Provider errors are re-raised through this writer's own event, so callers subscribe
            // once here instead of to each provider. The handlers are removed again in Dispose.
            this.periodicDataProvider.OnAddChannelDataError += this.HandleOnAddChannelDataError;
            this.rowDataProvider.OnAddChannelDataError += this.HandleOnAddChannelDataError;
            this.synchroDataProvider.OnAddChannelDataError += this.HandleOnAddChannelDataError;
            this.subSampledDataProvider.OnAddChannelDataError += this.HandleOnAddChannelDataError;
            this.scalarDataProvider.OnAddChannelDataError += this.HandleOnAddChannelDataError;

            this.memoryManager = memoryManager;
            this.sessionMetaDataDal = sessionMetaDataDal;
            this.scalarDataProvider = scalarDataProvider;

            // Reading the stored metadata runs last, after every field is set, because the
            // metadata DAL receives this object and may set the start and end times through it.
            this.LoadSessionMetaData();
        }

        public event EventHandler<SessionStartTimeChangedEventArgs> OnSessionStartTimeChanged;

        public event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

        public event EventHandler<AddCanDataErrorEventArgs> OnAddCanDataError;

        /// <summary>
        /// This forwarder is never subscribed to any provider, so OnAddCanDataError is not raised
        /// by this class.
        /// </summary>
        private void HandleOnAddCanDataError(object sender, AddCanDataErrorEventArgs e)
        {
            this.OnAddCanDataError.SafeInvoke(sender, e);
        }

        private void HandleOnAddChannelDataError(object sender, AddChannelDataErrorEventArgs e)
        {
            this.OnAddChannelDataError.SafeInvoke(sender, e);
        }

        /// <summary>
        /// Whether this class has been disposed of.
        /// </summary>
        private bool Disposed { get; set; }

        /// <summary>
        /// Gets a value indicating whether the metadata of the session has changes that have not been committed to persistence.
        /// </summary>
        public bool IsSessionMetadataDirty { get; private set; }

        public int SessionId { get => this.session.Id; }

        /// <summary>
        /// Gets or sets the session start time.
        /// </summary>
        private long? SessionStartTime
        {
            // The setters below mark the metadata dirty even when the value does not change, so
            // assigning either time always leads to a metadata write on the next flush.
            get => this.sessionStartTime;

            set
            {
                this.sessionStartTime = value;
                this.IsSessionMetadataDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the session end time.
        /// </summary>
        private long? SessionEndTime
        {
            get => this.sessionEndTime;

            set
            {
                this.sessionEndTime = value;
                this.IsSessionMetadataDirty = true;
            }
        }

        /// <summary>
        /// A range is returned only when both times are known. With a start but no end, the result
        /// is null.
        /// </summary>
        public TimeRange? GetSessionTimeRange()
        {
            return this.SessionStartTime.HasValue && this.SessionEndTime.HasValue ? new TimeRange(this.SessionStartTime.Value, this.SessionEndTime.Value) : null;
        }

        /// <summary>
        /// Both times are replaced as given, without checking that start is not after end.
        /// </summary>
        public void SetTimerange (long startTime, long endTime)
        {
            this.SessionStartTime = startTime;
            this.SessionEndTime = endTime;
        }

        /// <summary>
        /// Clear the dirty flag for the metadata.
        /// </summary>
        public void ClearDirty()
        {
            this.IsSessionMetadataDirty = false;
        }

        /// <summary>
        /// Copies a filestream of an imported session (its data, index and deltas index, as the
        /// details give them) into the session's store.
        /// </summary>
        public virtual void CopyFromStream(Repositories.ChannelData.IChannelDataStreamRepository repository, System.IO.Stream stream, Repositories.Filestream.FilestreamDetails details)
        {
            repository.CopyFromStream(details.FilestreamDatabaseVersion, stream, details.DataType, details.DataLength, details.DataIndexLength, details.DeltasIndexLength);
        }

        /// <summary>
        /// Push parameter data.
        /// </summary>
        /// <param name="channelId">The parameter ID to process.</param>
        /// <param name="sampleTimeStamp">The timestamp.</param>
        /// <param name="sampleCount">Number of samples in this channel data block.</param>
        /// <param name="data">The data block.</param>
        public virtual void AddSubSampledData(uint channelId, long sampleTimeStamp, int sampleCount, MinimumMaximumMeanFloat[] data)
        {
            // Session times move only when the provider accepts the block. If the channel has no
            // last sample timestamp yet, the block's own timestamp is used as the end.
            if (this.subSampledDataProvider.TryAddChannelData(channelId, sampleTimeStamp, sampleCount, data, out ISubSampledChannel cacheChannel))
            {
                this.UpdateSessionTimestamps(sampleTimeStamp, cacheChannel.LastSampleTimestamp.GetValueOrDefault(sampleTimeStamp));
            }
        }

        /// <summary>
        /// Push periodic data.
        /// </summary>
        /// <param name="channelId">The parameter ID to process.</param>
        /// <param name="sampleTimestamp">The timestamp.</param>
        /// <param name="sampleCount">Number of samples in this channel data block.</param>
        /// <param name="data">The data block.</param>
        /// <param name="notifyClient">Whether to notify the client or not.</param>
        public virtual void AddPeriodicData(uint channelId, long sampleTimestamp, int sampleCount, byte[] data, bool notifyClient)
        {
            if (this.periodicDataProvider.TryAddChannelData(channelId, sampleTimestamp, sampleCount, data, out IPeriodicChannel cacheChannel))
            {
                // The channel's last sample time, not the block start, becomes the session end
                // candidate. The block is assumed to span forward from sampleTimestamp.
                var cacheChannelLastSampleTimestamp = cacheChannel.LastSampleTimestamp.GetValueOrDefault(sampleTimestamp);
                this.UpdateSessionTimestamps(sampleTimestamp, cacheChannelLastSampleTimestamp);
            }
        }

        /// <summary>
        /// Set the row data writer
        /// </summary>
        /// <param name="channels">list of channel IDs</param>
        /// <returns>Row data sink delegate method</returns>
        public Action<long, byte[]> GetRowDataSink(IReadOnlyList<uint> channels)
        {
            return this.rowDataProvider.GetRowDataSink(channels);
        }

        /// <summary>
        /// Push row data.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="channels">List of channel ids</param>
        /// <param name="data">The data block.</param>
        /// <param name="notifyClient">Whether to notify the client or not.</param>
        public virtual void AddRowData(long timestamp, IReadOnlyList<uint> channels, byte[] data, bool notifyClient)
        {
            // A single row has one timestamp, so it is passed as both the start and the end.
            if (this.rowDataProvider.TryAddRowData(timestamp, channels, data))
            {
                this.UpdateSessionTimestamps(timestamp, timestamp);
            }
        }

        /// <summary>
        /// Push row data.
        /// </summary>
        /// <param name="channelId">The channel Id providing the row data.</param>
        /// <param name="timestamps">Array of row data timestamps.</param>
        /// <param name="data">The data block.</param>
        /// <param name="notifyClient">Whether to notify the client or not.</param>
        public virtual void AddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes, bool notifyClient)
        {
            // An empty batch returns before any validation, so an empty data array with zero
            // timestamps is accepted.
            int rowTimestampCount = timestamps.Length;
            if (rowTimestampCount == 0)
            {
                return;
            }

            int rowDataCount = data.Length;
            // For example, 4 timestamps with an 8-byte channel need at least 32 bytes; extra
            // trailing bytes are allowed. Very large counts can overflow this int product.
            int minExpectedDataLength = rowTimestampCount * channelSizeInBytes;

            if (rowDataCount < minExpectedDataLength)
            {
                throw new ArgumentException("Expected row data length to be at least " + minExpectedDataLength + "B in length but it was smaller at " + rowDataCount + "B");
            }

            if (this.rowDataProvider.TryAddRowData(channelId, timestamps, data, channelSizeInBytes))
            {
                // Timestamps are assumed ascending, so the first is used as the start and the last
                // as the end.
                this.UpdateSessionTimestamps(timestamps[0], timestamps[rowTimestampCount - 1]);
            }
        }

        /// <summary>
        /// Push scalar data.
        /// </summary>
        /// <param name="channelId">The channel Id providing the scalar data.</param>
        /// <param name="data">The data block.</param>
        public virtual void AddScalarData(uint channelId, byte[] data)
        {
            // Scalar data has no timestamp, so it never moves the session start or end.
            this.scalarDataProvider.TryAddScalarData(channelId, data);
        }

        /// <summary>
        /// Push synchro data.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="channelId">The parameter ID to process</param>
        /// <param name="sequenceNumber">The sample sequence number.</param>
        /// <param name="deltaScale">The scale factor for the delta timestamp for each sample in this packet.</param>
        /// <param name="data">Buffer containing the data, including the timestamp but excluding the sequence number. If the data for this parameter is larger than the buffer size, it should be split across (possibly multiple) packets.</param>
        public virtual void AddSynchroData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data)
        {
            if (this.synchroDataProvider.TryAddSynchroData(timestamp, channelId, sequenceNumber, deltaScale, data, out long endTimestampOfPacket))
            {
                // A packet whose computed end is before its start is stored, but it leaves the
                // session times unchanged.
                if (endTimestampOfPacket >= timestamp)
                {
                    this.UpdateSessionTimestamps(timestamp, endTimestampOfPacket);
                }
            }
        }

        /// <summary>
        /// Flushes all data prior to releasing all in-memory data.
        /// </summary>
        public void FlushAndRelease()
        {
            // Timestamps and metadata are flushed before the memory manager releases session
            // memory, so the cached channel times are still there to persist.
            this.FlushSessionTimestamps();

            // Release resources for this session. This will release memory.
            this.memoryManager.FlushAndReleaseSessionData(this.sessionContext);
        }

        /// <summary>
        /// Flush all data to persistence.
        /// </summary>
        public void FlushSessionTimestamps()
        {
            // Each flush has its own try block, so one failing provider does not stop the others
            // or the metadata write. Failures are only logged and not rethrown.
            try
            {
                this.periodicDataProvider.Flush();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to flush periodic channels timestamps.");
            }

            try
            {
                this.synchroDataProvider.Flush();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to flush synchro channels timestamps.");
            }

            try
            {
                this.scalarDataProvider.Flush();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to flush scalar channels timestamps.");
            }

            try
            {
                this.rowDataProvider.Flush();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to flush row channels timestamps.");
            }

            try
            {
                this.subSampledDataProvider.Flush();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to flush subSampled channels timestamps.");
            }

            try
            {
                // Flush the session metadata
                this.sessionMetaDataDal.WriteSessionMetaData(this);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to flush session metadata.");
            }
        }

        /// <summary>
        /// Flush to disk and retain data in memory.
        /// </summary>
        public Task FlushAndRetain()
        {
            this.FlushSessionTimestamps();

            // Flush data to disk and retain in memory.
            return this.memoryManager.FlushAndRetainSessionData(this.sessionContext);
        }

        /// <summary>
        /// Adds channel data
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="channelDataBlock"></param>
        public void AddChannelData(uint channelId, ChannelDataBlock channelDataBlock)
        {
            // The channel kind is found by asking each provider in turn: periodic, then synchro,
            // then row. A channel unknown to all of them is ignored silently.
            var periodicChannel = this.periodicDataProvider.GetChannel(channelId);
            if (periodicChannel != null)
            {
                // The sample count is derived from the byte size, for example 400 bytes of 4-byte
                // samples gives 100. Any partial trailing sample is dropped by integer division.
                this.AddPeriodicData(channelId, channelDataBlock.TimeStamp, channelDataBlock.SizeOfSampleData / periodicChannel.SampleSizeInBytes, channelDataBlock.Data, false);
                return;
            }

            var synchroChannel = this.synchroDataProvider.GetChannel(channelId);
            if (synchroChannel != null)
            {
                int dataIndex = 0;
                // The block holds bursts packed back to back. Each burst reports its own size,
                // which moves the read offset forward. A burst of size zero would make this loop
                // never end.
                while (dataIndex < channelDataBlock.SizeOfSampleData)
                {
                    var synchroDataBurst = SynchroDataBurst.CreateSynchroDataBurst(channelDataBlock.Data, dataIndex, synchroChannel.DataType);

                    this.AddSynchroData(channelId, synchroDataBurst);
                    dataIndex += synchroDataBurst.SizeInBytes;
                }

                return;
            }

            var rowChannel = this.rowDataProvider.GetChannel(channelId);
            if (rowChannel != null)
            {
                throw new InvalidOperationException("Row data for distribution should not be added using this method");
            }
        }

        private void AddSynchroData(uint channelId, SynchroDataBurst synchroDataBurst)
        {
            if (this.synchroDataProvider.TryAddSynchroData(channelId, synchroDataBurst, out long endTimestampOfPacket))
            {
                // The burst's own start and end are used here, not the provider's end timestamp.
                this.UpdateSessionTimestamps(synchroDataBurst.StartTimestamp, synchroDataBurst.EndTimestamp);
            }
        }

        /// <summary>
        /// Load the session's meta data from the session.
        /// </summary>
        private void LoadSessionMetaData()
        {
            this.sessionMetaDataDal.ReadSessionMetaData(this);
        }

        /// <summary>
        /// Updates the SessionEndTime if required and writes the session metadata. Also updates the times associated with the given channel.
        /// </summary>
        /// <param name="dataStartTimestamp">Timestamp of data block.</param>
        /// <param name="endTimestampOfPacket">End Timestamp of data block.</param>
        public void UpdateSessionTimestamps(long dataStartTimestamp, long endTimestampOfPacket)
        {
            // A zero start timestamp is treated as invalid and updates nothing. A zero end with a
            // non-zero start still gets through.
            if (dataStartTimestamp == 0)
            {
                // timestamp 0 is bogus!. Just in case, refuse to use it.
                return;
            }

            bool shouldWriteMetadata = false;
            if (this.SessionStartTime.HasValue)
            {
                // The end time only grows. The metadata write is throttled to jumps of more than
                // SessionEndTimeMaxDeltaNs past the last written end.
                if (endTimestampOfPacket > this.SessionEndTime.GetValueOrDefault() && this.SessionEndTime.HasValue)
                {
                    this.SessionEndTime = endTimestampOfPacket;
                    shouldWriteMetadata = this.SessionEndTime.GetValueOrDefault() > (this.lastWrittenEndTime + SessionEndTimeMaxDeltaNs) && this.SessionEndTime.HasValue;
                }

                // The start moves earlier when older data arrives, or when a stored start of 0 is
                // present. Either case forces a write and raises the start-changed event.
                if (dataStartTimestamp < this.SessionStartTime.GetValueOrDefault() && this.SessionStartTime.HasValue || this.SessionStartTime.GetValueOrDefault() == 0 && this.SessionStartTime.HasValue)
                {
                    shouldWriteMetadata = true;
                    this.SessionStartTime = dataStartTimestamp;
                    this.OnSessionStartTimeChangedEvent(dataStartTimestamp);
                }
            }
            else
            {
                // The first accepted data sets both times, writes metadata at once and raises the
                // start-changed event.
                shouldWriteMetadata = true;
                this.SessionStartTime = dataStartTimestamp;
                this.SessionEndTime = endTimestampOfPacket;
                this.OnSessionStartTimeChangedEvent(dataStartTimestamp);
            }

            if (shouldWriteMetadata)
            {
                // The throttle baseline is this packet's end, even when the write was caused by a
                // start change.
                this.lastWrittenEndTime = endTimestampOfPacket;
                // responsible for pushing the session metadata to disk as required
                this.sessionMetaDataDal.WriteSessionMetaData(this);
            }
        }

        private void OnSessionStartTimeChangedEvent (long dataStartTimestamp)
        {
            this.OnSessionStartTimeChanged?.Invoke(this, new SessionStartTimeChangedEventArgs { StartTime = dataStartTimestamp });
        }

        public void UpdateChannelTimestamps(uint channelId, long startTimestamp, long endTimestamp)
        {
            // Only periodic and synchro channels keep per-channel times. Other channel ids are
            // ignored.
            IPeriodicChannel periodicChannel = this.periodicDataProvider.GetPeriodicChannel(channelId);
            if (periodicChannel != null)
            {
                periodicChannel.UpdateChannelTimestamps(startTimestamp, endTimestamp);
                return;
            }

            ISynchroChannel synchroChannel = this.synchroDataProvider.GetSynchroChannel(channelId);
            if (synchroChannel != null)
            {
                synchroChannel.UpdateChannelTimestamps(startTimestamp, endTimestamp);
                return;
            }
        }

        public void ResetRowData(uint channelId)
        {
            this.rowDataProvider.ResetRowData(channelId);
        }

        /// <summary>
        /// Disposes of this object, signalling to MemoryManager that this session had been closed.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called when this object is being disposed of.
        /// </summary>
        /// <param name="disposing">Whether this is being called in a Dispose() or Finalize() context.</param>
        private void Dispose(bool disposing)
        {
            if (this.Disposed)
            {
                return;
            }

            // The flag is set before any cleanup, so a second call, even after an exception
            // partway through, does nothing.
            this.Disposed = true;

            if (disposing)
            {
                // Ignore any unflushed data and release all in memory data. Unflushed data will be lost forever.
                this.memoryManager.EndSession(this.sessionContext);
                this.periodicDataProvider.OnAddChannelDataError -= this.HandleOnAddChannelDataError;
                this.rowDataProvider.OnAddChannelDataError -= this.HandleOnAddChannelDataError;
                this.synchroDataProvider.OnAddChannelDataError -= this.HandleOnAddChannelDataError;
                this.subSampledDataProvider.OnAddChannelDataError -= this.HandleOnAddChannelDataError;
                this.scalarDataProvider.OnAddChannelDataError -= this.HandleOnAddChannelDataError;

                this.sessionMetaDataDal.Dispose();
            }
        }
    }
}
