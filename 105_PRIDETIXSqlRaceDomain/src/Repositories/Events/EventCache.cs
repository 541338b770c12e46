/*
 * Keeps a session's events in memory and writes them to filestream storage in batches. New events
 * go into items, and a flush writes them, sorted by timestamp, as one EventData record and then
 * moves them to flushedItems. Removing an event that was already flushed queues a Deletion update,
 * which FlushUpdates writes as an EventUpdates record. The first GetEvents call reloads
 * flushedItems from the stored records, applies pending and stored deletions, and then answers
 * queries from both lists. For writable sessions a background task calls AutoFlush every minute,
 * and Dispose stops that task and flushes whatever remains.
 */
using System;

using System.Collections.Concurrent;

using System.Collections.Generic;

using System.IO;

using System.Linq;

using System.Threading;

using System.Threading.Tasks;



using PRIDETIX.SqlRace.Common;

using PRIDETIX.SqlRace.Common.Extensions;

using PRIDETIX.SqlRace.Domain.Extensions;

using PRIDETIX.SqlRace.Domain.Infrastructure;

using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;

using PRIDETIX.SqlRace.Domain.Interfaces;


using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

using PRIDETIX.SqlRace.Domain.Serialization;



namespace PRIDETIX.SqlRace.Domain.Repositories.Events

{

    internal class EventCache : IEventRepository, ISessionSpecific, IDisposable, IFlushableStore

    {

        /// <summary>
        /// Used to reject duplicate adds against unflushed events and to drop duplicates within
        /// each stored batch on load.
        /// </summary>
        private readonly EventComparer eventComparer;

        private readonly ISerializer<Event> eventSerializer;

        private readonly ISerializer<EventUpdate> eventUpdateSerializer;

        private readonly IFileStreamDal fileStreamDal;

        private readonly Task flushingTask;

        private readonly ISerializer<SimpleIndexEntry> indexEntrySerializer;

        /// <summary>
        /// Events that have been added but not yet written to storage.
        /// </summary>
        private readonly List<Event> items;

        /// <summary>
        /// Guards items and flushedItems. Remove also appends to eventUpdates while holding it.
        /// </summary>
        private readonly object itemsLocker;

        private readonly object serializerLocker;

        private readonly ISessionContext sessionContext;

        private bool disposed;

        /// <summary>
        /// Deletions of already flushed events that wait for FlushUpdates. ApplyUpdates also
        /// replays them onto reloaded events.
        /// </summary>
        private List<EventUpdate> eventUpdates;

        /// <summary>
        /// Events already written to storage. PopulateData replaces this list when it loads
        /// records.
        /// </summary>
        private List<Event> flushedItems;

        private CancellationTokenSource flushingTaskCancellationTokenSource;

        /// <summary>
        /// Set once the stored events have been loaded. FlushAndClearAllData resets it so the next
        /// GetEvents reloads.
        /// </summary>
        private bool populated;

        private readonly object populatedLock;



        /// <summary>
        /// Must be set before anything is flushed, because FlushItems and FlushUpdates increment
        /// its counters without a null check.
        /// </summary>
        public FilestreamCounters FilestreamCounters { get; set; }



        public EventCache(ISessionContext sessionContext)

        {

            items = new List<Event>();

            itemsLocker = new object();

            serializerLocker = new object();

            eventUpdates = new List<EventUpdate>();

            flushedItems = new List<Event>();

            flushingTaskCancellationTokenSource = new CancellationTokenSource();

            populatedLock = new object();



            CancellationToken token;



            eventComparer = new EventComparer();



            fileStreamDal = DataAccessFactory.GetInstance<IFileStreamDal>(sessionContext.ConnectionContext);

            (fileStreamDal as SqliteFileStreamDalBase)?.Initialize(ServiceLocator.GetInstance<ISqliteBlobCache>());

            this.sessionContext = sessionContext;



            // All three serializers are chosen by the session's minimum version to read, so the
            // stored formats match that version.
            eventSerializer = DatabaseSerializerFactory.GetInstance<ISerializer<Event>>(new Version(sessionContext.MinimumVersionToRead));

            eventUpdateSerializer = DatabaseSerializerFactory.GetInstance<ISerializer<EventUpdate>>(new Version(sessionContext.MinimumVersionToRead));

            indexEntrySerializer = DatabaseSerializerFactory.GetInstance<ISerializer<SimpleIndexEntry>>(new Version(sessionContext.MinimumVersionToRead));



            // Readonly sessions get no flushing task, so flushingTask stays null, and Dispose
            // handles that with null-conditional calls.
            if (!sessionContext.IsReadonly)

            {

                token = flushingTaskCancellationTokenSource.Token;



                // Start our flushing thread

                flushingTask = Task.Factory.StartNew(() =>

                {

                    while (!token.IsCancellationRequested)

                    {

                        AutoFlush();

                        // Waits up to 60 seconds but returns at once when cancellation signals the
                        // handle, so Dispose does not wait out the rest of the minute.
                        token.WaitHandle.WaitOne(60 * 1000);

                    }

                }, token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

            }

        }



        public void Dispose()

        {

            Dispose(true);

        }



        public bool Add(Event item)

        {

            lock (itemsLocker)

            {

                // The duplicate check scans only unflushed items with EventComparer, so an event
                // equal to one already flushed is accepted again.
                if (!Contains(item))

                {

                    items.Add(item);

                    return true;

                }



                return false;

            }

        }



        public IList<Event> GetEvents(long startTime, long endTime, CancellationToken cancellationToken)

        {

            // populatedLock makes sure only one caller loads from storage. The load also holds
            // itemsLocker, so a flush cannot change the lists in the middle of it.
            lock (populatedLock)

            {

                if (!populated)

                {

                    lock (itemsLocker)
                    {
                        Repopulate(cancellationToken);
                    }

                    populated = true;

                }



            }



            var timeRange = new TimeRange(startTime, endTime);

            IList<Event> events;



            lock (itemsLocker)

            {

                // Union without a comparer uses Event's own equality, not EventComparer, to remove
                // overlap between the two lists.
                events = items.Union(flushedItems).Where(item => timeRange.Contains(item.TimeStamp)).ToList();

            }



            return events;

        }



        public void Remove(Event item)

        {

            lock (itemsLocker)

            {

                items.Remove(item);

                // Only removal from flushedItems queues a deletion, because unflushed events were
                // never written to storage.
                if (flushedItems.Remove(item))

                {

                    eventUpdates.Add(new EventUpdate(item, EventUpdateType.Deletion));

                }

            }

        }



        public void AutoFlush()

        {

            lock (itemsLocker)

            {

                // Flushes only once more than 10000 unflushed events have built up; 10000 waits
                // and 10001 flushes. FlushData takes itemsLocker again, which works because the
                // lock is reentrant.
                if (items.Count > 10000)

                {

                    FlushData();

                }

            }

        }



        public void FlushData()

        {

            if (sessionContext.IsReadonly)

                return;



            List<Event> events;



            lock (itemsLocker)

            {

                // Takes a copy so the storage write happens outside the lock. Events added during
                // the write stay in items for the next flush.
                events = items.ToList();

            }



            FlushItems(events);

        }



        public void FlushUpdates()

        {

            if (sessionContext.IsReadonly)

                return;



            List<EventUpdate> eventUpdates;



            if (this.eventUpdates.Count > 0)

            {

                eventUpdates = this.eventUpdates;



                // Writes every queued update as one record. The index entry holds only the length,
                // with zero offset and zero times.
                var binaryContents = eventUpdates.GetBinary(eventUpdateSerializer);

                var indexEntry = new SimpleIndexEntry(0, binaryContents.Length, 0, 0);

                fileStreamDal.Insert(sessionContext.SessionId, indexEntrySerializer.Serialize(indexEntry), binaryContents, FilestreamDataType.EventUpdates);

                this.FilestreamCounters.FilestreamEventDataUpdatesAdded.Increment();

            }

        }



        private void ApplyUpdates(CancellationToken cancellationToken)

        {

            if (cancellationToken.IsCancellationRequested)

            {

                return;

            }



            // Pending in memory deletions are kept and applied to the loaded events.
            foreach (var pending in this.eventUpdates.Where(u => u.EventUpdateType == EventUpdateType.Deletion))
            {
                var pendingAffected = pending.EventAffected;
                // Matches on definition key and exact raw data, not on the full EventComparer, and
                // removes only the first match for each update.
                var pendingToDelete = flushedItems.FirstOrDefault(item => item.EventDefinitionKey == pendingAffected.EventDefinitionKey && item.RawData.SequenceEqual(pendingAffected.RawData));
                if (pendingToDelete != null)
                {
                    flushedItems.Remove(pendingToDelete);
                }
            }

            var filestreamInfoList = fileStreamDal.GetFileStreamDetails(sessionContext.SessionId, sessionContext.SessionKey).Where(x => x.DataType == FilestreamDataType.EventUpdates).Select(x => x.FileStreamInfo).ToList();



            if (!filestreamInfoList.Any())

            {

                return;

            }



            // Loaded updates are applied after the pending in memory ones.



            foreach (var filestreamInfo in filestreamInfoList)

            {

                if (cancellationToken.IsCancellationRequested)

                {

                    return;

                }



                var indexRecord = fileStreamDal.ReadIndex(filestreamInfo.Guid);

                var indexEntry = this.indexEntrySerializer.Deserialize(indexRecord);

                // The buffer size and read offset come from the record's index entry.
                var data = new byte[indexEntry.DataLength];



                this.fileStreamDal.ReadData(filestreamInfo, indexEntry.OffsetInData, indexEntry.DataLength, ref data, 0);

                var updates = data.DeserializeItemsWithCount(this.eventUpdateSerializer);



                foreach (EventUpdate update in updates)

                {

                    // Only deletions are applied, and other update types are ignored here.
                    if (update.EventUpdateType == EventUpdateType.Deletion)

                    {

                        var eventAffected = update.EventAffected;



                        // Deletions stored in records are applied after the pending in-memory
                        // ones, and use the same matching rule.
                        var toDelete = flushedItems.Where(item => item.EventDefinitionKey == eventAffected.EventDefinitionKey && item.RawData.SequenceEqual(eventAffected.RawData)).FirstOrDefault();

                        if (toDelete != null)

                        {

                            flushedItems.Remove(toDelete);

                        }

                    }

                }

            }

        }



        private bool Contains(Event eventObj)

        {

            for (var index = 0; index < items.Count; index++)

            {

                if (eventComparer.Equals(items[index], eventObj))

                {

                    return true;

                }

            }



            return false;

        }



        private void Dispose(bool disposing)

        {

            if (disposed)

            {

                return;

            }



            disposed = true;



            if (disposing)

            {

                // Cancels the loop and waits for it first, so a running AutoFlush finishes before
                // the final flush and the two never overlap.
                flushingTaskCancellationTokenSource?.Cancel();

                flushingTask?.Wait();

                flushingTaskCancellationTokenSource?.SafeDispose();

                flushingTaskCancellationTokenSource = null;



                if (!sessionContext.IsReadonly)

                {

                    FlushAndClearAllData();

                }

            }

        }



        private void FlushAndClearAllData()

        {

            // Data is flushed before updates, and the lists are cleared only after both writes.
            FlushData();

            FlushUpdates();

            lock (itemsLocker)

            {

                items.Clear();

                flushedItems.Clear();

                items.TrimExcess();

                flushedItems.TrimExcess();

            }

            lock (populatedLock)

            {

                // Clearing this flag makes the next GetEvents reload from storage, including the
                // data just flushed.
                populated = false;



            }

        }



        private void FlushItems(List<Event> itemsList)

        {

            if (itemsList != null && itemsList.Count > 0)

            {

                // Sorting gives the time range for the index entry; for example, timestamps 30, 10
                // and 20 give start 10 and end 30.
                var orderedData = itemsList.OrderBy(item => item.TimeStamp).ToList();

                Log.Info("Flushing {0} events.", orderedData.Count);

                var startTime = orderedData[0].TimeStamp;

                var endTime = orderedData[orderedData.Count - 1].TimeStamp;

                var buffer = GetData(orderedData, eventSerializer);

                var indexEntry = new SimpleIndexEntry(0, buffer.Length, startTime, endTime);

                // The write comes before items are moved, so if Insert throws the events stay in
                // items for a later flush.
                fileStreamDal.Insert(sessionContext.SessionId, indexEntrySerializer.Serialize(indexEntry), buffer, FilestreamDataType.EventData);



                lock (itemsLocker)

                {

                    foreach (var item in orderedData)

                    {

                        // Removes only the events that were written, so anything added during the
                        // write stays in items.
                        items.Remove(item);

                    }

                    // Now get these to the flushed pile

                    flushedItems.AddRange(orderedData);

                }



                this.FilestreamCounters.FilestreamEventDataAdded.Increment();

            }

        }



        private byte[] GetData<T>(ICollection<T> itemsToSerialize, ISerializer<T> itemSerializer)

        {

            // Serialization through this cache runs one call at a time.
            lock (serializerLocker)

            {

                using (var memoryStream = new MemoryStream())

                {

                    itemsToSerialize.SerializeToStream(itemSerializer, memoryStream);

                    return memoryStream.ToArray();

                }

            }

        }



        private void PopulateData(CancellationToken cancellationToken)

        {

            if (cancellationToken.IsCancellationRequested)

            {

                return;

            }



            var filestreamInfoList = fileStreamDal.GetFileStreamDetails(sessionContext.SessionId, sessionContext.SessionKey).Where(x => x.DataType == FilestreamDataType.EventData).Select(x => x.FileStreamInfo).ToList();



            if (!filestreamInfoList.Any())

            {

                return;

            }



            // The list is replaced only when at least one EventData record exists; otherwise the
            // current flushedItems stays as it is.
            flushedItems = new List<Event>();

            foreach (var filestreamInfo in filestreamInfoList)

            {

                if (cancellationToken.IsCancellationRequested)

                {

                    return;

                }



                var indexRecord = fileStreamDal.ReadIndex(filestreamInfo.Guid);

                // Records with an empty index are skipped.
                if (indexRecord.Length != 0)

                {

                    var indexEntry = indexEntrySerializer.Deserialize(indexRecord);



                    var eventList = fileStreamDal.ReadData(filestreamInfo, indexEntry.OffsetInData, eventSerializer);

                    // Distinct removes duplicates within one record only, not across records.
                    flushedItems.AddRange(eventList.Distinct(eventComparer));

                }

            }

        }



        private void Repopulate(CancellationToken cancellationToken)

        {

            // Events are loaded first so that the deletions have something to remove.
            PopulateData(cancellationToken);

            ApplyUpdates(cancellationToken);

        }

    }

}
