/*
 * Holds a set of events keyed by UniqueEventKey in a concurrent dictionary. Adding an event whose
 * key is already present is rejected, and removal goes by key alone. Both slot sizes come from the
 * constructor argument and are never changed afterwards. GetAllEventSize gives the byte count that
 * EventArraySerializer reserves before it writes. Disposing disposes every stored event and then
 * empties the set.
 */
#region using directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

#endregion

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    internal class EventArray : ISlotReference, IDisposable
    {
        #region Constructors and Destructors

        public EventArray(int storageSize)
        {
            this.storageSize = storageSize;
            this.eventItems = new ConcurrentDictionary<Guid, Event>();

            this.SlotSize = storageSize;
            this.ActualSize = this.SlotSize;
            this.SlotType = SlotType.EventArray;
        }

        #endregion

        #region Properties

        public int SlotSize { get; private set; }

        public SlotType SlotType { get; private set; }

        public int ActualSize { get; private set; }

        public int Count
        {
            get
            {
                return this.eventItems.Count;
            }
        }

        #endregion

        #region Methods

        internal int GetAllEventSize()
        {
            // Builds the list once so the count and the size sum come from the same set of events,
            // even if other threads add or remove events meanwhile.
            var allEvents = GetAllEvents().ToList();
            // Allows 4 bytes plus 4 per event, plus each event's serialized size. For example,
            // events of 20 and 30 bytes give 4 + 8 + 50 = 62.
            return 4 + 4 * allEvents.Count + allEvents.Sum(ev => ev.GetSerializedSize());
        }

        public void Clear()
        {
            this.eventItems.Clear();
        }

        public bool Add(Event item)
        {
            // TryAdd returns false when the key is already present, and the event already stored
            // is kept.
            return this.eventItems.TryAdd(item.UniqueEventKey, item);
        }

        public List<Event> GetEvents(long startTime, long endTime)
        {
            // The lock only stops overlapping GetEvents calls. Add and Remove do not take it and
            // rely on the dictionary tolerating changes during enumeration.
            lock (this.locker)
            {
                var foundValues = new List<Event>();
                foreach (var item in this.eventItems)
                {
                    // Both ends of the range are inclusive, so an event stamped exactly startTime
                    // or endTime is returned.
                    if (item.Value.TimeStamp >= startTime && item.Value.TimeStamp <= endTime)
                    {
                        foundValues.Add(item.Value);
                    }
                }

                return foundValues;
            }
        }

        public IEnumerable<Event> GetAllEvents()
        {
            return this.eventItems.Values;
        }

        public override string ToString()
        {
            return string.Format("StorageSize: {0}, SlotSize: {1}, ActualSize: {2}, Count: {3}", this.storageSize, this.SlotSize, this.ActualSize, this.Count);
        }

        public bool Remove(Event item)
        {
            Event removedItem;
            // Matches on UniqueEventKey only, and returns false when no event with that key is
            // stored.
            return this.eventItems.TryRemove(item.UniqueEventKey, out removedItem);
        }

        #endregion

        #region Fields

        private readonly int storageSize;

        private readonly ConcurrentDictionary<Guid, Event> eventItems;
        private readonly object locker = new object();

        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
        }

        private bool disposed;

        private void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls do nothing.
            if (disposed)
                return;

            disposed = true;

            if (disposing)
            {
                if (eventItems != null)
                {
                    // Each event is disposed before the dictionary is cleared, so the set stops
                    // holding references to events it has already disposed.
                    eventItems.ForEach(x => x.Value.SafeDispose());
                    eventItems.Clear();
                }
            }
        }
        #endregion
    }
}
