using SELNEVO.Core;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Hands out fixed-size memory slots for each session within a cache capacity, and takes them
    /// back.
    /// </summary>
    internal interface ISlotAllocator : IDisposable
    {
        /// <summary>
        /// Bytes still free within the capacity.
        /// </summary>
        long AvailableSpace { get; }

        /// <summary>
        /// Gets the maximum size of the slot. Part should fix the sample in this size.
        /// </summary>
        int MaximumSlotSize { get; }

        /// <summary>
        /// Gets the duration in milliseconds after which the data is considered expired.
        /// </summary>
        int PartExpiryInMilliSeconds { get; }

        /// <summary>
        /// Gets a segment to use. Resizing might release segments
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <param name="requestedSlotSize"></param>
        /// <param name="slotType"></param>
        /// <param name="createStorage"></param>
        /// <returns></returns>
        ISlotReference GetSlot(SessionKey sessionKey, int requestedSlotSize, SlotType slotType,
            Func<int, ISlotReference> createStorage);

        /// <summary>
        /// Releases the specified segment for use by other segments with 
        /// the same segment id. Writes to the segment are not allowed after
        /// release is called.
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <param name="slotReference"></param>
        bool ReleaseSlot(SessionKey sessionKey, ISlotReference slotReference);

        /// <summary>
        /// Releases the specified segment for use by other segments with 
        /// the same segment id. Writes to the segment are not allowed after
        /// release is called.
        /// </summary>
        /// <param name="sessionKey"></param>
        bool ReleaseSession(SessionKey sessionKey);

        /// <summary>
        /// Sets the maximum capacity of the cache. After timeout no new parts will be accepted.
        /// </summary>
        /// <param name="cacheSize"></param>
        void SetCapacity(long cacheSize);

        /// <summary>
        /// Bytes that must be released to get back under the capacity.
        /// </summary>
        long GetMemorySizeToFree();

        /// <summary>
        /// Applies the cache settings.
        /// </summary>
        void ConfigureCache(CacheSettings settings);

        /// <summary>
        /// Writes the current cache usage to the log.
        /// </summary>
        void LogCacheStats();

        /// <summary>
        /// Returns how many of the given slots were released.
        /// </summary>
        int ReleaseSlots(SessionKey sessionKey, IEnumerable<ISlotReference> slotReferences);
    }
}
