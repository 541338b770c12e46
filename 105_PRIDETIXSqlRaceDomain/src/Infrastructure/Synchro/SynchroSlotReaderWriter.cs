/*
 * Stores synchro data bursts for one channel in a memory slot and serves them back by time range.
 * While data is in memory, bursts are appended to the slot at a running write position and
 * recorded in a burst index keyed by start timestamp. Bursts that no longer fit, or that arrive
 * once data is in storage, go into the updates collection instead. Reads and lookups take the
 * shared lock, reload the slot from storage through the memory manager when needed, and merge slot
 * bursts with updates. The burst index also serves as the serialised deltas.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal class SynchroSlotReaderWriter : SlotReaderWriterBase, ISynchroSlotReaderWriter
    {
        /// <summary>
        /// Next free byte offset in the slot; Write advances it by the size of each burst it stores
        /// in the slot.
        /// </summary>
        private int slotWritePosition;


        /// <summary>
        /// Starts an empty in-memory slot whose data and deltas index entries both span only the
        /// start timestamp.
        /// </summary>
        public SynchroSlotReaderWriter(Session session, IMemoryManager memoryManager, IChannel channel, long startTimeStamp) 
            : this(session, memoryManager, channel, DataLocation.DataInMemory, new FileStreamIndexEntry(channel.Id, ChannelDataSourceType.Synchro, startTimeStamp, startTimeStamp, 0, 0, 0), new FileStreamIndexEntry(channel.Id, ChannelDataSourceType.Synchro, startTimeStamp, startTimeStamp, 0, 0, 0), null, null)
        {
        }

        /// <summary>
        /// Attaches to data already persisted, taking both index entries and the file and update
        /// storage details from the stream info.
        /// </summary>
        public SynchroSlotReaderWriter(Session session, IMemoryManager memoryManager, IChannel channel, ChannelDataStreamInfo channelDataStreamInfo) 
            : this(session, memoryManager, channel, DataLocation.DataInStorage, channelDataStreamInfo.DataIndex, channelDataStreamInfo.DeltasIndex, channelDataStreamInfo.DataFileStreamInfo, channelDataStreamInfo.UpdatesStorageInfo)
        {
        }

        private SynchroSlotReaderWriter(Session session, IMemoryManager memoryManager, IChannel channel, DataLocation dataLocation, FileStreamIndexEntry dataIndex, FileStreamIndexEntry deltasIndex, FilestreamInfo dataFileStreamInfo, IList<UpdateStorageInfo> updateStorageInfoList)
            : base(session, memoryManager, channel, dataLocation, dataIndex, deltasIndex, dataFileStreamInfo, updateStorageInfoList)
        {
            BurstIndex = new SynchroBurstIndex();
        }

        private SynchroBurstIndex BurstIndex { get; set; }

        public void Write(SynchroDataBurst data)
        {
            int burstLength = data.SizeInBytes;

            lock (Locker)
            {
                if (DataLocation == DataLocation.DataInMemory)
                {
                    // A burst whose start timestamp is already indexed is dropped silently, so a
                    // repeated burst is stored once.
                    if (BurstIndex.ContainsKey(data.StartTimestamp))
                    {
                        return;
                    }

                    if (HasSpaceForBurst(burstLength))
                    {
                        // Example: with the write position at 200 and a 64-byte burst, the bytes
                        // go to offsets 200 to 263, the index records offset 200 and size 64, and
                        // the position becomes 264.
                        SlotReference.WriteToSlot(slotWritePosition, data.GetDataBytes(), 0, burstLength);
                        BurstIndex.Add(data.StartTimestamp, new TimeRange(data.StartTimestamp, data.EndTimestamp), slotWritePosition, burstLength);

                        slotWritePosition += burstLength;

                        UpdateTimestamps(data.StartTimestamp, data.EndTimestamp);
                        UpdateLastWrittenTime(session.EndTimeInternal);
                    }
                    else if (!UpdatesCollection.ContainsKey(data.StartTimestamp))
                    {
                        // Bursts that do not fit are kept as updates rather than lost, and the
                        // slot's start and end timestamps are still updated for them.
                        UpdatesCollection.Add(data);
                        UpdateTimestamps(data.StartTimestamp, data.EndTimestamp);
                    }
                }
                else if (!UpdatesCollection.ContainsKey(data.StartTimestamp))
                {
                    UpdatesCollection.Add(data);
                    UpdateTimestamps(data.StartTimestamp, data.EndTimestamp);
                }
            }
        }

        public IEnumerable<SynchroDataBurst> GetData(TimeRange timeRange)
        {
            lock (Locker)
            {
                if (NeedsToBePopulated())
                {
                    MemoryManager.PopulatePartFromStorage(this);
                }
                // Keyed by start timestamp, so results come back in time order with one entry per
                // key.
                var results = new SortedList<long, SynchroDataBurst>();
                BurstIndex.ActionBurstIndexEntriesInTimeRange(timeRange, burstIndexEntry
                    =>
                {
                    var bytes = new byte[burstIndexEntry.BurstSize];
                    SlotReference.ReadFromSlot(burstIndexEntry.PositionInSlot, bytes.Length, 0, ref bytes);
                    var data = SynchroDataBurst.CreateSynchroDataBurst(bytes, 0, Channel.DataType);
                    results[burstIndexEntry.TimeRange.StartTime] = data;

                });

                // Updates are applied after slot bursts, so an update with the same key replaces
                // the burst read from the slot.
                foreach (IFlushable update in UpdatesCollection.GetInTimeRange(timeRange))
                {
                    results[update.Timestamp] = (SynchroDataBurst)update;
                }


                LastReadTime = SystemTime.Now;
                return results.Values;
            }
        }

        public bool BurstFitsInSlot(SynchroDataBurst burst)
        {
            // True when the slot has room, or when the burst lies wholly within the slot's current
            // start and end timestamps. With no start timestamp yet, only the space test can pass.
            return HasSpaceForBurst(burst.SizeInBytes) || (burst.StartTimestamp >= StartTimestamp && StartTimestamp != null  && burst.EndTimestamp <= EndTimestamp);
        }

        private bool HasSpaceForBurst(int burstLength)
        {
            // Example: SlotSize 1000 and write position 900 leave 100 bytes, so a 150-byte burst
            // does not fit.
            return SlotSize - slotWritePosition >= burstLength;
        }

        /// <summary>
        /// Like GetData, these lookups take Locker.
        /// </summary>
        public long GetNextLowerTimestamp(long timestamp)
        {
            lock (Locker)
            {
                if (NeedsToBePopulated())
                {
                    MemoryManager.PopulatePartFromStorage(this);
                }

                return BurstIndex.GetNextLowerTimestamp(timestamp);
            }
        }

        public long GetNextHigherTimestamp(long timestamp)
        {
            lock (Locker)
            {
                if (NeedsToBePopulated())
                {
                    MemoryManager.PopulatePartFromStorage(this);
                }

                return BurstIndex.GetNextHigherTimestamp(timestamp);      
            }
        }

        public override ICanSerialize Deltas { get { return BurstIndex; } }

        public override void SetDeltas(byte[] deltas)
        {
            // Replaces the whole index with one decoded from the stored deltas bytes.
            BurstIndex = SynchroBurstIndex.FromBytes(deltas);
        }

        public override void MarkAsInStorage()
        {
            // Switches to storage and clears the in-memory burst index. From then on, Write sends
            // every burst to the updates collection.
            ConfigureStorage(null);
            DataLocation = DataLocation.DataInStorage;

            BurstIndex.Clear();
        }

        public override void MergeUpdates()
        {
        }

        public override void SetUpdates(byte[] updateData)
        {
            var collection = new FlushableItemCollection<IFlushable>();
            // Layout is a four-byte count, then for each burst a four-byte length followed by that
            // many bytes, all in machine byte order. Two bursts of 10 and 6 bytes take 4+4+10+4+6
            // = 28 bytes.
            var numUpdates = BitConverter.ToInt32(updateData, 0);
            var dataOffset = 4;
            for(var i=0; i<numUpdates; i++)
            {
                var valueLength = BitConverter.ToInt32(updateData, dataOffset);
                dataOffset += 4;
                var valueBytes = new byte[valueLength];
                Buffer.BlockCopy(updateData, dataOffset, valueBytes, 0, valueLength);
                dataOffset += valueLength;

                var resultBurst = SynchroDataBurst.FromBytes(valueBytes);
                collection.Add(resultBurst);
            }

            // Any previously held updates are discarded and replaced by the decoded set.
            UpdatesCollection = new FlushableItemCollection<IFlushable>();
            UpdatesCollection.AppendFlushedUpdates(collection);
        }

        public override double GetSlotUsage()
        {
            var totalSpaceUsed = 0;
            // Sums the serialised size of each index entry from the slot start onward, then
            // divides by the slot size.
            BurstIndex.ActionBurstIndexEntriesInTimeRange(new TimeRange(StartTimestamp.Value, long.MaxValue),
                                                          burstIndexEntry => totalSpaceUsed += burstIndexEntry.GetBytes().Length);

            return (double)totalSpaceUsed / (double)SlotSize;
        }

        public override string ToString()
        {
            return String.Format("Synchro: {1}, Updates count {2}, {0}", 
                base.ToString(), 
                BurstIndex, 
                ((EndTimestamp - StartTimestamp) / 1000000000));
        }
    }

}
