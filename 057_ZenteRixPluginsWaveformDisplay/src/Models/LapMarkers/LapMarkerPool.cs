using ZenteRix.Api.Core.System;
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers
{
    /// <summary>
    /// Reusable, growable store of lap markers guarded by one lock; entries past the insert index
    /// are stale and kept only for reuse.
    /// </summary>
    internal sealed class LapMarkerPool : DisposableBase
    {
        private const int PoolExpansionSize = 10;
        private const int DefaultPoolSize = 100;

        private readonly object lockPool;

        private int currentPoolSize;
        private int itemInsertIndex;
        private LapMarker[] itemPool;

        public LapMarkerPool()
        {
            lockPool = new object();
        }

        /// <summary>
        /// Drops the array so a later add after disposal starts again from a fresh default-sized
        /// pool.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            lock (lockPool)
            {
                currentPoolSize = 0;
                itemInsertIndex = 0;
                itemPool = null;
            }
        }

        /// <summary>
        /// The backing array is created lazily on the first add, with 100 slots.
        /// </summary>
        internal void AddItemToPool(long lapStartTime, long lapStartGenericXAxisNanoValue, string lapMarkerText, double lapStartGenericXAxisError)
        {
            lock (lockPool)
            {
                if (itemPool == null)
                {
                    itemPool = new LapMarker[DefaultPoolSize];
                    currentPoolSize = DefaultPoolSize;
                }

                // A slot is null only the first time it is reached; after that the old marker is
                // updated in place.
                if (itemPool[itemInsertIndex] == null)
                {
                    itemPool[itemInsertIndex] = new LapMarker(lapStartTime,
                                                              lapStartGenericXAxisNanoValue,
                                                              lapMarkerText,
                                                              lapStartGenericXAxisError);
                }
                else
                {
                    itemPool[itemInsertIndex].Update(lapStartTime,
                                                     lapStartGenericXAxisNanoValue,
                                                     lapMarkerText,
                                                     lapStartGenericXAxisError);
                }

                // Growing right after the increment keeps the insert slot always inside the array,
                // so the next add never indexes past the end. With 100 slots, the 100th add raises
                // the size to 110.
                itemInsertIndex++; // Increment the index of the pool.
                // Check if need to increase the pool size as soon as we increment the insert index as we have hit the max pool size 
                if (itemInsertIndex >= currentPoolSize)
                {
                    currentPoolSize += PoolExpansionSize;
                    Array.Resize(ref itemPool, currentPoolSize);
                }
            }
        }

        /// <summary>
        /// Unlike ResetInsertIndex, this throws away all pooled markers, so the next add allocates
        /// new ones.
        /// </summary>
        internal void ClearPool()
        {
            lock (lockPool)
            {
                currentPoolSize = 0;
                itemInsertIndex = 0;
                itemPool = null;
            }
        }

        /// <summary>
        /// Copies the live markers into the caller's array, resizing it to the pool's capacity when
        /// the lengths differ. Returns how many entries are valid; slots beyond that count may hold
        /// stale markers. Returns 0 without touching the array when the pool is empty.
        /// </summary>
        internal int GetCopyOfItems(ref LapMarker[] itemPoolToPopulate)
        {
            var itemsCount = 0;
            lock (lockPool)
            {
                if (itemPool == null)
                {
                    return itemsCount;
                }

                if (itemPoolToPopulate.Length != currentPoolSize)
                {
                    Array.Resize(ref itemPoolToPopulate, currentPoolSize);
                }

                itemsCount = itemInsertIndex;

                if (itemsCount > 0)
                {
                    // Only references are copied, so the caller sees the same marker objects the
                    // pool later updates.
                    Array.Copy(itemPool, itemPoolToPopulate, itemsCount);
                }
            }

            return itemsCount;
        }

        /// <summary>
        /// Marks the pool empty while keeping the markers for reuse by the following adds.
        /// </summary>
        internal void ResetInsertIndex()
        {
            lock (lockPool)
            {
                itemInsertIndex = 0;
            }
        }

        /// <summary>
        /// Returns false when the index has no marker yet; the display text is kept, and only the
        /// positions change.
        /// </summary>
        internal bool UpdateItemToPool(int lapIndex, long lapStartTime, long lapStartGenericXAxisNanoValue, double lapStartGenericXAxisError)
        {
            lock (lockPool)
            {
                // Validate we did not go out of bounds of the lap markers - this could happen if we use the 
                // lapCounts value to set the insert index which is incorrect as this could contain predicted laps
                // where as the lap markers valid values is what has been calculated so far (to update) 
                if (itemPool == null || lapIndex >= itemPool.Length || itemPool[lapIndex] == null)
                {
                    return false;
                }

                // Just update the Start Time and Start Generic X Axis Nano Value as the LapMarkerDisplayText are 
                // same as they are lap counts
                var lapMarkerText = itemPool[lapIndex].LapMarkerDisplayText;
                itemPool[lapIndex].Update(lapStartTime,
                                          lapStartGenericXAxisNanoValue,
                                          lapMarkerText,
                                          lapStartGenericXAxisError);
                return true;
            }
        }
    }
}
