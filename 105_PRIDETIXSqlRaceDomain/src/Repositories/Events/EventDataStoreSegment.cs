using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    /// <summary>
    /// One time slice of a session's events, held in an event array slot that the memory manager
    /// assigns, and written to and read from the session's filestreams with the event serializer.
    /// </summary>
    internal sealed class EventDataStoreSegment : PartBase
    {
        /// <summary>
        /// 64 * 1024 = 65536 bytes, capped below by the memory manager's MaximumSlotSize.
        /// </summary>
        private const int DefaultStorageSize = 64 * 1024;

        private readonly object serializerLock = new object();
        private readonly IMemoryManager memoryManager;
        private EventArray events;

        /// <summary>
        /// A new slice: an empty stream info that starts at the given time, with its data in
        /// memory.
        /// </summary>
        public EventDataStoreSegment(Session session, IMemoryManager memoryManager, uint entityId, long startTime)
            : this(session, memoryManager, entityId, ChannelDataStreamInfo.CreateEmptyChannelDataStreamInfo(entityId, FileStreamIndexEntryType.EventData, startTime), DataLocation.DataInMemory)
        {
        }

        /// <summary>
        /// A slice already stored: its data is in storage until populated.
        /// </summary>
        public EventDataStoreSegment(Session session, IMemoryManager memoryManager, uint entityId, ChannelDataStreamInfo dataStreamInfo)
            : this(session, memoryManager, entityId, dataStreamInfo, DataLocation.DataInStorage)
        {
        }

        private EventDataStoreSegment(Session session, IMemoryManager memoryManager, uint entityId, ChannelDataStreamInfo dataStreamInfo, DataLocation dataLocation)
            : base(entityId, session, dataStreamInfo, memoryManager, dataLocation, FilestreamDataType.EventData, false)
        {
            this.memoryManager = memoryManager;
            // ConfigureStorage casts the slot to EventArray, so the slot type must stay
            // EventArray.
            SlotType = SlotType.EventArray;
        }

        public TimeRange TimeRange => new TimeRange(StartTime, EndTime);

        /// <summary>
        /// Full once the events take more than the slot holds.
        /// </summary>
        public bool IsFull => events != null && events.GetAllEventSize() >= events.SlotSize;

        public bool Add(Event item)
        {
            CheckPopulated();
            // With no slot assigned, events is null and the event is not added. Nothing is counted
            // then.
            if (events == null || !events.Add(item))
            {
                return false;
            }

            UpdateSampleCount(1);
            // Start and end only widen to take in the event time.
            UpdateTimestamps(item.TimeStamp, item.TimeStamp);
            UpdateLastWrittenTime();
            return true;
        }

        public bool Remove(Event item)
        {
            CheckPopulated();
            if (events == null || !events.Remove(item))
            {
                return false;
            }

            // Only the count drops. The time range is not narrowed, so the slice keeps covering
            // the removed time.
            UpdateSampleCount(-1);
            UpdateLastWrittenTime();
            return true;
        }

        public List<Event> GetEvents(long startTime, long endTime)
        {
            CheckPopulated();
            UpdateLastReadTime();
            return events == null ? new List<Event>() : events.GetEvents(startTime, endTime);
        }

        public override void ConfigureStorage(ISlotReference slotReference)
        {
            events = (EventArray)slotReference;
        }

        public override ISlotReference CreateStorage(int storageSize)
        {
            return new EventArray(storageSize);
        }

        public override ISlotReference GetSlotReference()
        {
            return events;
        }

        public override void Populate(byte[] partData, byte[] deltas)
        {
            // Events have no deltas. The data is the whole array, so deltas is ignored.
            CreateSerializer(GetVersionForReadingFilestream()).Deserialize(partData, events);
        }

        /// <summary>
        /// Updates hold events added after the part was stored, in the part's own layout.
        /// </summary>
        public override void SetUpdates(byte[] updateData)
        {
            CreateSerializer(GetVersionForReadingFilestream()).Deserialize(updateData, events);
        }

        public override bool Serialize(PersistenceBuffer data, PersistenceBuffer deltasData)
        {
            lock (serializerLock)
            {
                // The lock stops two flushes from serializing the same array at once. Returns
                // false when there is nothing to write.
                if (!ShouldBeFlushed() || events == null)
                {
                    return false;
                }

                CreateSerializer(GetVersionForWritingFilestream()).Serialize(events, data);
                // Nothing goes to the deltas buffer for events.
                deltasData.Length = 0;
                return data.Length > 0;
            }
        }

        public override void SetFilestreamPositionForData(long fileStreamPosition, int dataLength)
        {
            // Stored and uncompressed lengths are both the data length.
            DataIndexEntry.SetFilestreamDetails(fileStreamPosition, dataLength, dataLength);
        }

        /// <summary>
        /// A stored part needs room for what it stored; a new one gets a default slot.
        /// </summary>
        protected override int GetStorageSizeRequired()
        {
            if (DataIndexEntry == null || DataIndexEntry.DataLength <= 0)
            {
                // An empty or absent index entry means nothing was stored yet.
                return System.Math.Min(DefaultStorageSize, memoryManager.MaximumSlotSize);
            }

            return DataIndexEntry.DataLength.RoundUpToMultipleOf1000();
        }

        private static EventArraySerializer CreateSerializer(System.Version version)
        {
            // The per-event serializer is picked by the given version, so reads and writes each
            // follow their own filestream version.
            return new EventArraySerializer(DatabaseSerializerFactory.GetInstance<ISerializer<Event>>(version));
        }
    }
}
