using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
    /// <summary>
    /// A part that keeps one time slice of a channel's samples in a byte array slot that the memory
    /// manager assigns. The slot is sized for the channel's data source and sample size; the sample
    /// bytes are compressed when the part is written to storage.
    /// </summary>
    internal abstract class SlotReaderWriterBase : PartBase
    {
        protected SlotReaderWriterBase(Session session, IMemoryManager memoryManager, IChannel channel, DataLocation dataLocation, ChannelDataStreamInfo channelDataStreamInfo)
            : base(channel.Id, session, channelDataStreamInfo, memoryManager, dataLocation, FilestreamDataType.ChannelData, channel.InMemory)
        {
            MemoryManager = memoryManager;
            Channel = channel;
            SlotType = SlotType.ByteArray;
            UpdatesCollection = new FlushableItemCollection<IFlushable>();
            foreach (var updateStorageInfo in channelDataStreamInfo?.UpdatesStorageInfo ?? new List<UpdateStorageInfo>())
            {
                UpdateStorageInfos.Add(updateStorageInfo);
            }
        }

        protected SlotReaderWriterBase(Session session, IMemoryManager memoryManager, IChannel channel, DataLocation dataLocation, FileStreamIndexEntry dataIndex,
            FileStreamIndexEntry deltasIndex, FilestreamInfo dataFileStreamInfo, IList<UpdateStorageInfo> updateStorageInfoList)
            : this(session, memoryManager, channel, dataLocation, new ChannelDataStreamInfo(
                dataFileStreamInfo == null ? null : new FileStreamInfo(dataFileStreamInfo.Guid, dataFileStreamInfo.Path, null),
                dataIndex, deltasIndex, updateStorageInfoList))
        {
        }

        /// <summary>
        /// Guards the slot while data is written or read.
        /// </summary>
        protected object Locker { get; } = new object();

        protected IMemoryManager MemoryManager { get; }

        protected IChannel Channel { get; }

        protected ByteArraySlotReference SlotReference { get; private set; }

        /// <summary>
        /// Updates that arrived for a time range this part already stored.
        /// </summary>
        protected FlushableItemCollection<IFlushable> UpdatesCollection { get; set; }

        protected virtual int SampleSize => Channel.SampleSizeInBytes;

        protected int SlotSize => SlotReference?.SlotSize ?? 0;

        public long? StartTimestamp => DataIndexEntry?.StartTimestamp;

        public long EndTimestamp => EndTime;

        public override void ConfigureStorage(ISlotReference slotReference)
        {
            SlotReference = (ByteArraySlotReference)slotReference;
        }

        public override ISlotReference CreateStorage(int storageSize)
        {
            return new ByteArraySlotReference(storageSize);
        }

        public override ISlotReference GetSlotReference()
        {
            return SlotReference;
        }

        public override void SetFilestreamPositionForData(long fileStreamPosition, int dataLength)
        {
            DataIndexEntry.SetFilestreamDetails(fileStreamPosition, StorageSizeRequired, dataLength);
        }

        /// <summary>
        /// Share of the slot that holds samples.
        /// </summary>
        public virtual double GetSlotUsage()
        {
            return SlotSize == 0 ? 0d : (double)(SampleCount ?? 0) * SampleSize / SlotSize;
        }

        /// <summary>
        /// Slot size for the channel: periodic slots hold the samples of the default slot time range
        /// (at least the minimum capacity), synchro slots an estimate of their bursts.
        /// </summary>
        protected override int GetStorageSizeRequired()
        {
            if (Channel.DataSource == ChannelDataSourceType.Synchro)
            {
                return Utilities.CalculateSynchroSlotSize(SampleSize, MemoryManager.MaximumSlotSize, MemoryManager.MinimumSampleCapacity);
            }

            return Utilities.CalculatePeriodicSlotSize(Channel.Interval, SampleSize, MemoryManager.MaximumSlotSize, MemoryManager.DefaultSlotTimeRange, MemoryManager.MinimumSampleCapacity);
        }

        /// <summary>
        /// Number of samples the slot holds.
        /// </summary>
        protected int CalculateSampleCapacity()
        {
            return GetStorageSizeRequired() / SampleSize;
        }

        /// <summary>
        /// Number of samples the slot still holds from timestamp on, for a slot of sampleCapacity samples
        /// that starts at StartTime.
        /// </summary>
        protected int SampleCapacityUpwardsOfTimestamp(int sampleCapacity, long timestamp, long interval)
        {
            var positionInSlot = Utilities.CalculateSamplePositionInSlotFromTimestamp(timestamp, StartTime, interval);
            return Math.Max(0, sampleCapacity - positionInSlot);
        }

        /// <summary>
        /// Whether the samples have to be read from storage before the slot is used.
        /// </summary>
        protected bool NeedsToBePopulated()
        {
            return DataLocation == DataLocation.DataInStorage;
        }

        /// <summary>
        /// Writes the slot's sample bytes, compressed as the filestream version for writing says, to the buffer.
        /// </summary>
        protected void GetDataBytes(PersistenceBuffer data)
        {
            var compressor = DatabaseSerializerFactory.GetInstance<IDataCompressorV2>(GetVersionForWritingFilestream());
            compressor.Compress(SlotReference.SlotStorage, data);
        }

        public override string ToString()
        {
            return $"Channel {Channel.Id}, StartTime {StartTime}, EndTime {EndTime}, {base.ToString()}";
        }
    }
}
