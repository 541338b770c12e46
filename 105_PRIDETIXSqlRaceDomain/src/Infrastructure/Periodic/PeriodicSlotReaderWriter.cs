using System.Collections.Generic;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Periodic
{
	using Serialization;

    /// <summary>
    /// A slot containing data from a periodic channel.
    /// </summary>
    internal class PeriodicSlotReaderWriter : PeriodicSlotReaderWriterBase, IPeriodicSlotReaderWriter
    {
        private readonly int sampleCapacity;
        private readonly uint channelId;

        /// <summary>
        /// Initializes a new instance of the <see cref="PeriodicSlotReaderWriter"/> class.
        /// </summary>
        /// <param name="memoryManager">The memory manager in which this slot reader/writer resides.</param>
        /// <param name="channel">The channel owning this slot.</param>
        /// <param name="startTime">The start timestamp of this slot.</param>
        public PeriodicSlotReaderWriter(Session session, IMemoryManager memoryManager, IChannel channel, long startTime)
            : this(session, memoryManager, channel, DataLocation.DataInMemory, ChannelDataStreamInfo.CreateEmptyChannelDataStreamInfo(channel.Id, FileStreamIndexEntryType.Periodic, startTime), startTime)
        {            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PeriodicSlotReaderWriter"/> class (in-storage).
        /// </summary>
        /// <param name="channel">The channel with which this slot is associated.</param>
        public PeriodicSlotReaderWriter(Session session, IMemoryManager memoryManager, IChannel channel, 
            ChannelDataStreamInfo channelDataStreamInfo, long startTime)
            : this(session, memoryManager, channel, DataLocation.DataInStorage, 
            channelDataStreamInfo, startTime)
        { 
        }

        private PeriodicSlotReaderWriter(Session session, IMemoryManager memoryManager, IChannel channel, DataLocation dataLocation,
            ChannelDataStreamInfo channelDataStreamInfo, long startTime) : base(session, memoryManager, channel, dataLocation, channelDataStreamInfo)
        {
            channelId = channel.Id;
            Interval = channel.Interval;
            ChannelDeltas = new ChannelDeltas(channel.Id, Interval);

            // The capacity is computed after the base constructor and the interval are set,
            // because the slot end time is derived from both.
            sampleCapacity = CalculateSampleCapacity();
            Interval = channel.Interval;

            UpdateTimestamps(startTime, Utilities.CalculateEndNanoSecondOfBuffer(startTime, Interval, sampleCapacity));

        }

        internal int SampleCapacity
        {
            get { return sampleCapacity; }
        }

        public PeriodicSlotReaderWriter SlotReaderWriter => this;


        public override void ConfigureStorage(ISlotReference slotReference)
        {
            base.ConfigureStorage(slotReference);

            // With no storage reference the slot is emptied, so its deltas are reset to match the
            // absence of data.
            if(slotReference==null)
            {
                ChannelDeltas = new ChannelDeltas(channelId, Interval);
            }
        }        

        /// <summary>
        /// Checks if adding a data item with the given sample timestamp will fit in the buffer. This will fit if
        /// periodic data is added sequentially, or to subsequent buffers. However, if data is added randomly, it is possible
        /// that data will not fit.
        /// </summary>
        /// <param name="sampleStartTimestamp"></param>
        public bool CanFit(long sampleStartTimestamp)
        {
            return ChannelDeltas.CanMerge(sampleStartTimestamp);
        }

        /// <summary>
        /// Adds a portion (with the starting sample at position <paramref name="positionOfFirstSample"/>) of the specified <paramref name="data"/>
        /// to the slot. 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="positionOfFirstSample"></param>
        /// <param name="sampleCount"></param>
        /// <param name="sampleStartTimestamp"></param>
        /// <returns>The actual number of samples that were added.</returns>
        public int AddChannelData(byte[] data, int positionOfFirstSample, int sampleCount, long sampleStartTimestamp)
        {
            //Copy into buffer

            var bufferStartTimestamp = sampleStartTimestamp - (sampleStartTimestamp % Interval);
            // The slot can hold only the samples from the aligned start up to its end, so a longer
            // run is truncated and the caller must put the rest in a later slot. With Interval 10
            // and sample start 1234, the aligned start is 1230.
            var bufferCapacityForTimestamp = SampleCapacityUpwardsOfTimestamp(sampleCapacity, bufferStartTimestamp, Interval);
            if (bufferCapacityForTimestamp < sampleCount)
            {
                sampleCount = bufferCapacityForTimestamp;
            }
            AddChannelDataToSlot(data, positionOfFirstSample, sampleCount, sampleStartTimestamp);
             
            return sampleCount;
        }

        /// <summary>
        /// Adds data to the buffer. This is only called for synch data that is being added to be plotted. Standard
        /// 'Save' synch data goes through an altogether different route.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="positionOfFirstSample"></param>
        /// <param name="numberOfSamplesToWrite"></param>
        /// <param name="sampleStartTimestamp"></param>
        private void AddChannelDataToSlot(byte[] data, int positionOfFirstSample, int numberOfSamplesToWrite, long sampleStartTimestamp)
        {
            CheckPopulated();

            //When writing MemoryBag channels (which are always in memory) we need to add the samples even if the slot is full
            //That is because they are always adding (even repeating) the same data over and over
            if (ChannelDeltas.Add(sampleStartTimestamp, numberOfSamplesToWrite, true) || Channel.InMemory)
            {
                // The count is updated before the bytes are written, so a reader may briefly see
                // the new count ahead of the data.
                UpdateSampleCount(numberOfSamplesToWrite);
                var samplePositionInSlotFromTimestamp =
                    Utilities.CalculateSamplePositionInSlotFromTimestamp(
                        sampleStartTimestamp - (sampleStartTimestamp % Interval), StartTime, Interval);

                WriteToSlot(data, positionOfFirstSample, numberOfSamplesToWrite, samplePositionInSlotFromTimestamp);
                UpdateLastWrittenTime();
            }
        }

        private void WriteToSlot(byte[] data, int positionOfFirstSample, int numberOfSamplesToWrite, int samplePositionInSlot)
        {
            // Nothing is written when the slot has no storage reference, but the deltas and counts
            // are still updated by the callers.
            SlotReference?.WriteToSlot(samplePositionInSlot, data,
                positionOfFirstSample, SampleSize, numberOfSamplesToWrite);
        }

        public DataRef GetSamplesInTimerange(long startTime, long endTime)
        {
            var samplesRequested = Utilities.CalculateSampleCount(startTime, endTime, Interval);

            var samplePositionInSlot = Utilities.CalculateSamplePositionInSlotFromTimestamp(startTime - (startTime % Interval), StartTime, Interval);
            // The request is capped at the end of the slot. A time range that runs past it returns
            // only this slot's part, and the caller reads the rest from the next slot.
            var maxSamplesInSlot = sampleCapacity - samplePositionInSlot;
            if(samplesRequested > maxSamplesInSlot)
            {
                samplesRequested = maxSamplesInSlot;
            }

            CheckPopulated();
            // SlotReference is dereferenced without a null check here, so this relies on
            // CheckPopulated having given the slot storage.
            var slotData = SlotReference.GetDataReference(samplePositionInSlot, samplesRequested, SampleSize);
            UpdateLastReadTime();
            
            return slotData;
        }

        public List<SampleDelta> GetSampleDeltasForTimeRange(long startTimestamp, long endTimestamp)
        {
            CheckPopulated();

            return ChannelDeltas.GetSampleDeltasForTimeRange(startTimestamp, endTimestamp);
        }

        private void MergeUpdates(IEnumerable<IFlushable> updates)
        {
            foreach (var dataUpdate in updates)
            {
                // Each update's byte length is taken as a whole number of samples, and any
                // trailing partial sample is ignored.
                var samples = dataUpdate.Data.Length / SampleSize;

                var samplesPositionInSlotFromTimestamp =
                    Utilities.CalculateSamplePositionInSlotFromTimestamp(dataUpdate.Timestamp, StartTime, Interval);                

                // Each update is written at its own timestamp without alignment, so the update
                // timestamps are expected to be on the interval grid already.
                WriteToSlot(dataUpdate.Data, 0, samples, samplesPositionInSlotFromTimestamp);

                // The deltas are recorded after the write, in the order the updates were
                // serialized.
                ChannelDeltas.Add(dataUpdate.Timestamp, samples, true);                                                                
            }
        }

        public override string ToString()
        {
            return $"Periodic: {base.ToString()}, Interval {Interval}";
        }

        public override void SetUpdates(byte[] updateData)
        {
            var serializer = new FlushableItemCollectionSerializer();
            var updates = serializer.Deserialize(updateData, DataUpdate.FromBytes);
            MergeUpdates(updates);
        }
    }
}
