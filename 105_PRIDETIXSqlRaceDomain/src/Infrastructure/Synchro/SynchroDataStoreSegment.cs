/*
 * Stores one time slot of a channel's synchro bursts in a memory-managed SynchroDataArray. A
 * segment starts either in memory at a given start time with an empty stream entry, or in storage
 * from an existing stream entry; its array arrives through CreateStorage and ConfigureStorage.
 * Writes and reads take the segment lock and call CheckPopulated, and writes also update the
 * sample count, last-written time and time span. Serialize and Populate convert the array through
 * a serializer chosen by filestream version, and SetUpdates replays packed bursts into it.
 */
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Serialization;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal class SynchroDataStoreSegment : PartBase, ISynchroSlotReaderWriter
    {
        private readonly object locker = new object();
        /// <summary>
        /// Separate from locker, so Serialize does not take locker, while concurrent Serialize
        /// calls still run one at a time.
        /// </summary>
        private readonly object serializerLock = new object();

        /// <summary>
        /// Slot storage sizes are rounded up with this multiple.
        /// </summary>
        private const int SynchroSlotSizeMultiple = 80000;

        private readonly IMemoryManager memoryManager;
        private IChannel channel;
        private SynchroDataArray synchroDataArray;

        public SynchroDataStoreSegment(Session session, IMemoryManager memoryManager, IChannel channel, long startTime) : this(
            session, memoryManager, channel, DataLocation.DataInMemory,
            ChannelDataStreamInfo.CreateEmptyChannelDataStreamInfo(channel.Id, FileStreamIndexEntryType.Synchro, startTime))
        { }

        public SynchroDataStoreSegment(Session session, IMemoryManager memoryManager, IChannel channel, ChannelDataStreamInfo dataStreamInfo) : this(session, memoryManager, channel, DataLocation.DataInStorage, dataStreamInfo)
        {       }

        private SynchroDataStoreSegment(Session session, IMemoryManager memoryManager, IChannel channel, DataLocation dataLocation, ChannelDataStreamInfo dataStreamInfo) 
            : base(channel.Id, session, dataStreamInfo, memoryManager, dataLocation, FilestreamDataType.ChannelData, false)
        {
            this.memoryManager = memoryManager;
            this.channel = channel;

            SlotType = SlotType.SynchroDataArray;
        }

        protected override int GetStorageSizeRequired()
        {
            // A segment with stored data is sized from its recorded data length; a new one is
            // sized from the channel's sample size and the memory manager's limits.
            if (DataIndexEntry != null && DataIndexEntry.DataLength > 0)
            {
                return DataIndexEntry.DataLength.RoundUpToMultipleOf(SynchroSlotSizeMultiple);
            }
            return CalculateSlotSize();
        }

        private int CalculateSlotSize()
        {
            var maximumSlotSize = Utilities.CalculateSynchroSlotSize(channel.SampleSizeInBytes, memoryManager.MaximumSlotSize, memoryManager.MinimumSampleCapacity);
            return maximumSlotSize.RoundUpToMultipleOf(SynchroSlotSizeMultiple);
        }

        public override ISlotReference CreateStorage(int storageSize)
        {
            return new SynchroDataArray(storageSize);
        }

        public override ISlotReference GetSlotReference()
        {
            return synchroDataArray;
        }

        public override void SetUpdates(byte[] updateData)
        {
            var updatesSerializer = new FlushableItemCollectionSerializer();

            // Each packed item is rebuilt with SynchroDataBurst.FromBytes, which reads the data
            // type from its trailing byte, and is then added to the array.
            updatesSerializer.Deserialize(updateData, SynchroDataBurst.FromBytes)
                .ForEach(x => synchroDataArray.AddData(x as SynchroDataBurst));
        }

        public override void SetFilestreamPositionForData(long fileStreamPosition, int dataLength)
        {
            // Records where the data was written, with the reserved storage size next to the
            // actual data length.
            DataIndexEntry.SetFilestreamDetails(fileStreamPosition, StorageSizeRequired, dataLength);
        }

        public override void ConfigureStorage(ISlotReference slotReference)
        {
            // The cast requires the slot reference to be a SynchroDataArray, which is what
            // CreateStorage produces.
            synchroDataArray = (SynchroDataArray)slotReference;
        }

        public override bool Serialize(PersistenceBuffer data, PersistenceBuffer deltasData)
        {
            lock (serializerLock)
            {
                // Returns false without writing when flushing is not due or no array has been
                // configured.
                if (!ShouldBeFlushed())
                {
                    return false;
                }

                if(synchroDataArray == null)
                {
                    return false;
                }

                // The serializer is picked by the filestream version for writing, whereas Populate
                // uses the version for reading.
                var dataArraySerializer = DatabaseSerializerFactory.GetInstance<ISynchroDataArraySerializerV2>(GetVersionForWritingFilestream());
                dataArraySerializer.Serialize(synchroDataArray, data, deltasData);

                // True only if the serializer wrote main data or deltas.
                return (data.Length > 0) || (deltasData.Length > 0);
            }
        }

        public override void Populate(byte[] partData, byte[] deltas)
        {
            var dataArraySerializer = DatabaseSerializerFactory.GetInstance<ISynchroDataArraySerializerV2>(GetVersionForReadingFilestream());
            // Decodes only DataIndexEntry.DataLength bytes of the part data, using the channel's
            // data type for the samples.
            dataArraySerializer.Deserialize(partData, DataIndexEntry.DataLength, deltas, channel.DataType, synchroDataArray);
        }

        public void AddData(SynchroDataBurst data)
        {
            CheckPopulated();

            lock (locker)
            {
                // The sample count grows only when the array accepts the burst; the last-written
                // time and time span are updated either way, outside the lock.
                if (synchroDataArray.AddData(data))
                {
                    UpdateSampleCount(data.SampleCount);
                }
            }
            UpdateLastWrittenTime();
            UpdateTimestamps(data.StartTimestamp, data.EndTimestamp);
        }

        public IEnumerable<SynchroDataBurst> GetData(TimeRange timeRange)
        {
            lock (locker)
            {
                CheckPopulated();
                var data = synchroDataArray.GetData(timeRange);
                UpdateLastReadTime();
                return data;
            }
        }

        public long GetNextLowerTimestamp(long timestamp)
        {
            lock (locker)
            {
                CheckPopulated();
                return synchroDataArray.GetNextLowerTimestamp(timestamp);
            }
        }

        public long GetNextHigherTimestamp(long timestamp)
        {
            lock (locker)
            {
                CheckPopulated();
                return synchroDataArray.GetNextHigherTimestamp(timestamp);
            }
        }

        public bool HasSpaceForBurst(SynchroDataBurst burst)
        {
            lock (locker)
            {
                CheckPopulated();
                // Answers from the array's IsFull flag alone, whatever the size of the burst.
                return !synchroDataArray.IsFull;
            }
        }

        public override string ToString()
        {
            return $"Synchro ChannelId {channel.Id}, StartTime {StartTime}, EndTime {EndTime}";
        }

        protected override void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }

            if (!Disposed & disposing)
            {
                // Disposed is set before the array is released and the channel cleared; the base
                // Dispose still runs when disposing is false.
                Disposed = true;

                synchroDataArray.SafeDispose();
                channel = null;
            }
            base.Dispose(disposing);
        }
    }
}
