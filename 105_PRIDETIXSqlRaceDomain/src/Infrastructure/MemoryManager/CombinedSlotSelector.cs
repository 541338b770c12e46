using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
    /// <summary>
    /// The parts that hold memory slots, over all sessions, and the choices the memory manager
    /// makes among them: which to flush, which to free and which belong to a session. Parts that
    /// are chosen for freeing or releasing are taken out; parts chosen only for flushing stay.
    /// Least recently used parts are chosen first.
    /// </summary>
    internal sealed class CombinedSlotSelector : IDisposable
    {
        private readonly object locker = new object();
        private readonly List<IPartBase> slots = new List<IPartBase>();

        public int Count
        {
            get
            {
                lock (locker)
                {
                    return slots.Count;
                }
            }
        }

        public void AddSlot(IPartBase part)
        {
            lock (locker)
            {
                if (!slots.Contains(part))
                {
                    slots.Add(part);
                }
            }
        }

        public void AddSlots(ISessionContext sessionContext, IEnumerable<IPartBase> parts)
        {
            foreach (var part in parts)
            {
                AddSlot(part);
            }
        }

        public IList<IPartBase> RemoveSlotsForSession(ISessionContext sessionContext)
        {
            return SelectAndRemove(part => IsOfSession(part, sessionContext));
        }

        public IList<IPartBase> RemoveSlotsForSession(ISessionContext sessionContext, IEnumerable<IPartBase> parts)
        {
            var partsToRemove = new HashSet<IPartBase>(parts);
            return SelectAndRemove(part => IsOfSession(part, sessionContext) && partsToRemove.Contains(part));
        }

        public IList<IPartBase> SelectAndRemoveSlotsForSession(ISessionContext sessionContext)
        {
            return RemoveSlotsForSession(sessionContext);
        }

        /// <summary>
        /// Parts with unflushed data that was last written at least maximumTimeInMemoryInSeconds ago.
        /// </summary>
        public IList<IPartBase> SelectSlotsReadyForFlushing(long maximumTimeInMemoryInSeconds, long currentTimeInMilliseconds)
        {
            var threshold = currentTimeInMilliseconds - maximumTimeInMemoryInSeconds * 1000;
            lock (locker)
            {
                return slots.Where(part => part.ShouldBeFlushed() && part.LastWrittenTime <= threshold)
                    .OrderBy(part => part.LastUsedTime)
                    .ToList();
            }
        }

        public IList<IPartBase> SelectSessionSlotsToFlush(ISessionContext sessionContext)
        {
            lock (locker)
            {
                return slots.Where(part => IsOfSession(part, sessionContext) && part.ShouldBeFlushed()).ToList();
            }
        }

        /// <summary>
        /// Takes out freeable parts, least recently used first, until their slots add up to sizeToFree.
        /// </summary>
        public IList<IPartBase> SelectAndRemoveSlotsThatCanBeFreedBySize(long sizeToFree)
        {
            return SelectAndRemoveBySize(part => part.CanBeFreed, sizeToFree);
        }

        /// <summary>
        /// Takes out parts with unflushed data, least recently used first, until their slots add up to sizeToFree.
        /// </summary>
        public IList<IPartBase> SelectAndRemoveSlotsThatCanBeFlushedBySize(long sizeToFree)
        {
            return SelectAndRemoveBySize(part => part.ShouldBeFlushed(), sizeToFree);
        }

        /// <summary>
        /// Takes out freeable parts not used since the threshold time (milliseconds).
        /// </summary>
        public IList<IPartBase> SelectAndRemoveFlushedSlotsStalerThan(long thresholdInMilliseconds)
        {
            return SelectAndRemove(part => part.CanBeFreed && part.LastUsedTime < thresholdInMilliseconds);
        }

        public void Dispose()
        {
            lock (locker)
            {
                slots.Clear();
            }
        }

        private static bool IsOfSession(IPartBase part, ISessionContext sessionContext)
        {
            return part.SessionContext != null && part.SessionContext.GetContextKey() == sessionContext.GetContextKey();
        }

        private IList<IPartBase> SelectAndRemove(Func<IPartBase, bool> predicate)
        {
            lock (locker)
            {
                var selected = slots.Where(predicate).ToList();
                foreach (var part in selected)
                {
                    slots.Remove(part);
                }

                return selected;
            }
        }

        private IList<IPartBase> SelectAndRemoveBySize(Func<IPartBase, bool> predicate, long sizeToFree)
        {
            lock (locker)
            {
                var selected = new List<IPartBase>();
                long selectedSize = 0;
                foreach (var part in slots.Where(predicate).OrderBy(part => part.LastUsedTime))
                {
                    if (selectedSize >= sizeToFree)
                    {
                        break;
                    }

                    selected.Add(part);
                    selectedSize += part.StorageSizeAllocated;
                }

                foreach (var part in selected)
                {
                    slots.Remove(part);
                }

                return selected;
            }
        }
    }
}
