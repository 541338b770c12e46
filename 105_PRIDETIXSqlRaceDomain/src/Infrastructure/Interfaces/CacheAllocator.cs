/*
 * Hands out cache memory as size-keyed slots per session and recycles released slots through a
 * shared free list. GetSlot first reuses a free slot of the exact size and type. Otherwise it
 * tries to discard free slots to make room and then creates new storage through the caller's
 * factory, even past the configured size. Releasing clears slots and moves them from a session's
 * in-use lists to the free list. Running totals of bytes allocated and released give the used and
 * available space, which are pushed to performance counters after each change. Most state changes
 * happen under one lock object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal class CacheAllocator : ISlotAllocator, IDisposable
    {
        /// <summary>
        /// Decimal megabytes: a CacheSize of 2048 becomes 2,048,000,000 bytes.
        /// </summary>
        private const long BytesInMegaByte = 1000000;
        private readonly SlotCacheCounters counters;
        /// <summary>
        /// Free slots grouped by slot size in ascending key order; a bucket may mix SlotTypes, and
        /// emptied buckets stay in the list.
        /// </summary>
        private readonly SortedList<int, HashSet<ISlotReference>> slotsFree;
        /// <summary>
        /// Per-session in-use slots, with the same size-bucket shape as the free list.
        /// </summary>
        private readonly ConcurrentDictionary<SessionKey, SortedList<int, HashSet<ISlotReference>>> slotsInUseBySessionKey;
        private long minimumCacheToKeepFree;
        private long cacheAmountToFree;
        private CacheSettings cacheSettings;
        private long configuredCacheSize;
        private int totalSlotsReleased;
        private int totalSlotsAllocated;
        private int totalSlotsReused;
        private int totalSlotsDiscarded;
        private long upperCacheThreshold;
        private long lowerCacheThreshold;
        /// <summary>
        /// Both totals only grow; their difference is the cache currently in use.
        /// </summary>
        private long cacheAmountAllocated;
        private long cacheAmountReleased;
        /// <summary>
        /// Counts allocations made while AvailableSpace was still below the requested size.
        /// </summary>
        private long allocatedOverLimitCount;
        private bool disposed;
        private readonly object locker = new();
        public CacheAllocator(CacheSettings cacheSettings, SlotCacheCounters counters)
        {
            slotsFree = new SortedList<int, HashSet<ISlotReference>>(5000);
            slotsInUseBySessionKey = new ConcurrentDictionary<SessionKey, SortedList<int, HashSet<ISlotReference>>>();
            ConfigureCache(cacheSettings);
            this.counters = counters;
            UpdateCounters();
        }
        /// <summary>
        /// AvailableSpace goes negative once slots have been allocated over the limit.
        /// </summary>
        private long UsedCache => cacheAmountAllocated - cacheAmountReleased;
        public long AvailableSpace => configuredCacheSize - UsedCache;
        public int MaximumSlotSize => cacheSettings.MaximumSlotSize;

        public int PartExpiryInMilliSeconds => cacheSettings.PartExpiryInMilliSeconds;

        /// <summary>
        /// Example: CacheSize 100, PercentageToKeepFree 10 and PercentageToFree 30 give a
        /// configured size of 100,000,000, an upper threshold of 90,000,000 and a lower threshold
        /// of 70,000,000. Multiplying before dividing keeps integer precision. Reconfiguring leaves
        /// existing slots and totals as they are.
        /// </summary>
        public void ConfigureCache(CacheSettings settings)
        {
            cacheSettings = settings;
            configuredCacheSize = settings.CacheSize * BytesInMegaByte;
            minimumCacheToKeepFree = configuredCacheSize * settings.PercentageToKeepFree / 100;
            cacheAmountToFree = configuredCacheSize * settings.PercentageToFree / 100;
            upperCacheThreshold = configuredCacheSize - minimumCacheToKeepFree;
            lowerCacheThreshold = configuredCacheSize - cacheAmountToFree;
            Log.Info("Created SQLRace Cache: {0}", cacheSettings.ToString());
            Log.Info($"Configured Cache Allocator MinimumCacheToKeepFree = {minimumCacheToKeepFree / BytesInMegaByte}, CacheAmountToFree = {cacheAmountToFree / BytesInMegaByte}, upperCacheThreshold = {upperCacheThreshold / BytesInMegaByte}, lowerCacheThreshold={lowerCacheThreshold / BytesInMegaByte} ");
        }
        public ISlotReference GetSlot(SessionKey sessionKey, int requestedSlotSize, SlotType slotType, Func<int, ISlotReference> createStorage)
        {
            lock (locker)
            {
                // Reuse needs an exact size and SlotType match. The slot was already cleared when
                // it was released.
                var slot = GetExistingSlot(requestedSlotSize, slotType);
                if (slot != null)
                {
                    var slotsList = GetSlotsInUseForSessionKey(sessionKey);
                    AddSlotToCollection(slotsList, slot);
                    cacheAmountAllocated += requestedSlotSize;
                    totalSlotsReused++;
                    UpdateCounters();
                    return slot;
                }
                // Only free slots are candidates for dropping; slots held by sessions are never
                // touched here.
                if (AvailableSpace < requestedSlotSize)
                {
                    Log.Debug("Not enough available space. Drop existing slots to free space!");
                    DropExistingSlotsToFreeSpace(requestedSlotSize);
                }
                if (AvailableSpace < requestedSlotSize)
                {
                    Log.Debug("No existing slots available to free - we will have to allocate slot above limit!");
                    allocatedOverLimitCount++;
                }
                // The factory runs inside the lock, so other GetSlot and release calls wait while
                // storage is created.
                slot = createStorage(requestedSlotSize);
                var sessionBasedSlotsInUse = GetSlotsInUseForSessionKey(sessionKey);
                AddSlotToCollection(sessionBasedSlotsInUse, slot);
                cacheAmountAllocated += requestedSlotSize;
                totalSlotsAllocated++;
                UpdateCounters();
                return slot;
            }
        }

        /// <summary>
        /// Callers hold the lock, so the lookup-then-add pair cannot race with other locked
        /// callers.
        /// </summary>
        private SortedList<int, HashSet<ISlotReference>> GetSlotsInUseForSessionKey(SessionKey sessionKey)
        {
            slotsInUseBySessionKey.TryGetValue(sessionKey, out var slotsList);
            if (slotsList == null)
            {
                slotsList = new SortedList<int, HashSet<ISlotReference>>();
                slotsInUseBySessionKey.TryAdd(sessionKey, slotsList);
            }
            return slotsList;
        }

        private void UpdateCounters()
        {
            counters.CacheConfiguredSize.SetValue(configuredCacheSize);
            counters.CacheAllocatedOverLimit.SetValue(allocatedOverLimitCount);
            counters.CacheUsed.SetValue(UsedCache);
            counters.CacheAvailable.SetValue(AvailableSpace);
            counters.CacheTotalAllocated.SetValue(cacheAmountAllocated);
            counters.CacheTotalSlotsAllocated.SetValue(totalSlotsAllocated);
            counters.CacheTotalSlotsReleased.SetValue(totalSlotsReleased);
            counters.CacheTotalSlotsReused.SetValue(totalSlotsReused);
            counters.CacheTotalSlotsDiscarded.SetValue(totalSlotsDiscarded);
        }

        /// <summary>
        /// Discarding takes slots off the free list and counts them in totalSlotsDiscarded. It
        /// changes neither cacheAmountAllocated nor cacheAmountReleased.
        /// </summary>
        private void DropExistingSlotsToFreeSpace(int requestedSlotSize)
        {
            var sizeToFree = requestedSlotSize - AvailableSpace;
            var sizeRequestProcessed = false;
            // Example: free keys {100, 200, 400} with sizeToFree 250 gives start index 1. Dropping
            // one 200 slot leaves 50, and dropping one 400 slot leaves -350, which ends the
            // search.
            var slotSizeLowerThanAmountToFree = GetIndexForKeyLowerThanAmountToFree(sizeToFree);
            while (!sizeRequestProcessed)
            {
                if (slotSizeLowerThanAmountToFree < 0)
                    break;

                // Each pass scans from the start index up to the largest bucket. If that is not
                // enough, the outer loop starts one bucket lower and rescans, and it stops once
                // the index falls below 0.
                for (int i = slotsFree.Values.Count, j = slotSizeLowerThanAmountToFree; j < i; ++j)
                {
                    var slotsOfSize = slotsFree.Values[j];
                    var slotMarkToRemove = new List<ISlotReference>();
                    foreach (var slot in slotsOfSize)
                    {
                        slotMarkToRemove.Add(slot);
                        sizeToFree -= slot.SlotSize;
                        if (sizeToFree <= 0)
                        {
                            sizeRequestProcessed = true;
                            break;
                        }
                    }

                    // Removal runs after the foreach, because changing a HashSet while enumerating
                    // it throws.
                    slotMarkToRemove.ForEach(x =>
                    {
                        slotsOfSize.Remove(x);
                        totalSlotsDiscarded++;
                    });
                    
                    if (sizeRequestProcessed)
                        break;
                }

                --slotSizeLowerThanAmountToFree;
            }
        }

        /// <summary>
        /// Returns j-1 for the first key (checked from index 1) that is larger than amountToFree.
        /// If no such key exists, including an empty or single-entry list, it returns 0, so
        /// scanning begins at the smallest size.
        /// </summary>
        private int GetIndexForKeyLowerThanAmountToFree(long amountToFree)
        {
            var index = 0;

            for (int i = slotsFree.Keys.Count, j = 1; j < i; ++j)
            {
                if (slotsFree.Keys[j] > amountToFree)
                {
                    index = j - 1;
                    break;
                }
            }

            return index; //ascending sort, so highest slotsize key below index is our nextsize to free up

        }

        /// <summary>
        /// The HashSet ignores a slot reference that is already present.
        /// </summary>
        private void AddSlotToCollection(SortedList<int, HashSet<ISlotReference>> slotsList, ISlotReference slot)
        {
            if (slotsList.TryGetValue(slot.SlotSize, out var slots))
            {
                slots.Add(slot);
                return;
            }
            slotsList[slot.SlotSize] = new HashSet<ISlotReference> { slot };
        }

        /// <summary>
        /// Takes the slot out of its bucket but keeps the bucket, even if it is now empty.
        /// </summary>
        private ISlotReference GetExistingSlot(int requestedSlotSize, SlotType slotType)
        {
            if (slotsFree.TryGetValue(requestedSlotSize, out var existingSlots))
            {
                var existingSlot = existingSlots.FirstOrDefault(x => x.SlotType == slotType);
                if (existingSlot != null)
                {
                    slotsFree[requestedSlotSize].Remove(existingSlot);
                    return existingSlot;
                }
            }
            return null;
        }

        public bool ReleaseSlot(SessionKey sessionKey,ISlotReference slotReference)
        {
            lock (locker)
            {
              return  ReleaseSlotInternal(sessionKey, slotReference);
            }
        }

        /// <summary>
        /// Removes the whole session entry and moves all its slots to the free list. Clearing runs
        /// outside the lock; the counters are updated under it.
        /// </summary>
        public int ReleaseSlots(SessionKey sessionKey, IEnumerable<ISlotReference> slotReferences)
        {
            SortedList<int, HashSet<ISlotReference>> slotInUse;
            lock (locker)
            {
                // The lookup and removal run under the same lock, so the snapshot is the entry
                // that gets removed. A later GetSlot for this key starts a fresh entry.
                slotsInUseBySessionKey.TryGetValue(sessionKey, out  slotInUse);
                if (!slotsInUseBySessionKey.TryRemove(sessionKey, out var x))
                {
                    Log.Warn(sessionKey, "CacheAllocator::ReleaseSlots Unable to remove key "+ sessionKey.ToString());
                }
            }
            if (slotInUse != null)
            {
                int result = 0;
                foreach (var slots in slotInUse)
                {
                    var slotsList = slots.Value;
                    foreach (var slot in slotsList)
                    {
                        slot.Clear();
                        result++; 
                    }
                    lock (locker)
                    {
                        // The long cast keeps the sum from overflowing int for large buckets.
                        cacheAmountReleased += slotsList.Sum(slot => (long)slot.SlotSize);
                        AddSlotsToCollection(slotsFree, slots.Key, slotsList);                    
                    }
                }
                lock (locker)
                {
                    totalSlotsReleased += result;
                    UpdateCounters();
                }
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Succeeds only if every size bucket of the session is empty, because slots must be
        /// released first; empty buckets left by ReleaseSlot are fine.
        /// </summary>
        public bool ReleaseSession(SessionKey sessionKey)
        {
            lock (locker)
            {
                if (!slotsInUseBySessionKey.TryGetValue(sessionKey, out var slotInUse))
                {
                    return false;
                }
                foreach (var slots in slotInUse.Values)
                {
                    if(slots.Count> 0)
                    {
                        Log.Warn(sessionKey, "ReleaseSession: session has unreleased slots");
                        return false;
                    }
                }
                if (!slotsInUseBySessionKey.TryRemove(sessionKey, out var value))
                {
                    Log.Warn(sessionKey, "ReleaseSession: failed to remove session key");
                    return false;
                }
                UpdateCounters();
            }
            return true;

        }

        /// <summary>
        /// Merges into an existing bucket, or else creates a new set copied from slots.
        /// </summary>
        private void AddSlotsToCollection(SortedList<int, HashSet<ISlotReference>> slotsList, int slotSize,IEnumerable<ISlotReference> slots)
        {
            if (slotsList.TryGetValue(slotSize, out var value))
            {
                foreach (var slot in slots)
                {
                    value.Add(slot);
                }
            }
            else
            {
                slotsList[slotSize] = new HashSet<ISlotReference>(slots);
            }
        }

        /// <summary>
        /// The slot is cleared before ownership is checked, so it ends up cleared even when false
        /// is returned. It is looked up by its own SlotSize.
        /// </summary>
        private bool ReleaseSlotInternal(SessionKey sessionKey, ISlotReference slotReference)
        {
            if (slotReference == null)
            {
                return false;
            }
            slotReference.Clear();
            var returnedSize = slotReference.SlotSize;

            slotsInUseBySessionKey.TryGetValue(sessionKey, out var slotsList);
            if (slotsList == null)
            {
                Log.Warn(sessionKey, "ReleaseSlot: no slots for that session");
                return false;
            }
            if (!slotsList.TryGetValue(returnedSize, out var existingSlots))
            {
                Log.Warn(sessionKey, "ReleaseSlot: no slots of that size");
                return false;
            }
            var result = existingSlots.Remove(slotReference);

            if (result == true)
            {
                cacheAmountReleased += returnedSize;
                totalSlotsReleased++;
                //Slot is cleaned up and moved to the free list
                AddSlotToCollection(slotsFree, slotReference);
                UpdateCounters();
            }
            return result;
        }

        /// <summary>
        /// Only the configured size changes here; the thresholds keep the values set by the last
        /// ConfigureCache.
        /// </summary>
        public void SetCapacity(long cacheSize)
        {
            //cacheSize is in MEG - This is why we need to multiplt by BytesInMB
            configuredCacheSize = cacheSize * BytesInMegaByte;
        }
        /// <summary>
        /// Gives hysteresis. With the 100 MB example, a use of 95,000,000 exceeds the upper
        /// threshold of 90,000,000, so the method returns 95,000,000 - 70,000,000 = 25,000,000. A
        /// use of 85,000,000 returns 0.
        /// </summary>
        public long GetMemorySizeToFree()
        {
            return UsedCache - upperCacheThreshold <= 0 ? 0 : UsedCache - lowerCacheThreshold;
        }
        
        public void LogCacheStats()
        {
            lock (locker)
            {
                var inUse = new StringBuilder();
                long slotSizeTotal = 0;
                long actualSlotSizeTotal = 0;
                long totalSlots = 0;

                foreach (var slotsInUse in slotsInUseBySessionKey)
                {
                    slotsInUse.Value.ForEach(x =>
                    {
                        // Each entry is written as size/count for one bucket.
                        inUse.AppendFormat("{0}/{1}, ", x.Key, x.Value.Count);
                        actualSlotSizeTotal += x.Value.Sum(part => part.ActualSize);
                        slotSizeTotal += x.Key * x.Value.Count;
                        totalSlots += x.Value.Count;
                    });
                }

                var free = new StringBuilder();
                slotsFree.ForEach(x =>
                {
                    free.AppendFormat("{0}/{1}, ", x.Key, x.Value.Count);
                    actualSlotSizeTotal += x.Value.Sum(part => part.ActualSize);
                    slotSizeTotal += x.Key * x.Value.Count;
                    totalSlots += x.Value.Count;
                });
                Log.Debug($"SlotsInUse {inUse}, SlotsFree {free}");

            }
        }
        /// <summary>
        /// Reads the collections without taking the lock.
        /// </summary>
        public override string ToString()
        {
            var totalSlotsInUse = slotsInUseBySessionKey.Sum(slotsInUse => slotsInUse.Value.Sum(x => (long)x.Value.Count));

            var totalSlotsFree = slotsFree.Sum(x => (long)x.Value.Count);

            return $"UsedCache {UsedCache}, AvailableSpace {AvailableSpace}, SlotsInUse {totalSlotsInUse} (sessions {slotsInUseBySessionKey.Count}), SlotsFree {totalSlotsFree}";
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// The disposed flag makes repeat calls do nothing. Slots in both the in-use lists and the
        /// free list are disposed before the collections are cleared.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;

            if (disposing)
            {
                if (slotsInUseBySessionKey != null)
                {
                    foreach (var slotsInUse in slotsInUseBySessionKey)
                    {                        
                        foreach (var slots in slotsInUse.Value)
                        {
                            var slotsList = slots.Value;
                            foreach (var slot in slotsList)
                            {
                                slot.SafeDispose();
                            }
                        }
                    }
                    slotsInUseBySessionKey.Clear();
                }

                if (slotsFree != null)
                {
                    foreach (var slots in slotsFree)
                    {
                        var slotsList = slots.Value;
                        foreach (var slot in slotsList)
                        {
                            slot.SafeDispose();
                        }
                    }
                    slotsFree.Clear();
                }
            }
        }
    }
}
