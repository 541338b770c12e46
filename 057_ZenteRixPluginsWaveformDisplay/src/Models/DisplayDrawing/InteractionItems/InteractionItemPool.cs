/*
 * Collects the interaction items made during a draw in a growable array and reuses the item
 * objects from one pass to the next. A pass starts with ResetInsertIndex and then calls
 * AddItemToPool once per item. Slots below the insert index hold this pass's items, and slots
 * above it keep older objects for reuse. GetCopyOfItems copies references under the lock, so the
 * count is consistent, but later adds overwrite those same objects in place.
 */
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api.Geometry;
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems
{
    internal sealed class InteractionItemPool : DisposableBase
    {
        private const int PoolExpansionSize = 100;
        private const int DefaultPoolSize = 100;

        private readonly object lockPool;

        private int currentPoolSize;
        private int itemInsertIndex;
        private InteractionItem[] itemPool;

        public InteractionItemPool()
        {
            lockPool = new object();
        }

        protected override void OnDisposeManagedResources()
        {
            lock (lockPool)
            {
                currentPoolSize = 0;
                itemPool = null;
            }
        }

        internal void AddItemToPool(GraphicsRectangle itemRectangle, bool isClickable, bool isHoverable, InteractionItemType.ItemType itemType, object itemData)
        {
            lock (lockPool)
            {
                // The array is created lazily with 100 slots, so a cleared or unused pool holds no
                // storage.
                if (itemPool == null)
                {
                    itemPool = new InteractionItem[DefaultPoolSize];
                    currentPoolSize = DefaultPoolSize;
                }

                // A slot gets a new item only the first time it is reached; later passes call
                // Update on the object already there.
                if (itemPool[itemInsertIndex] == null)
                {
                    itemPool[itemInsertIndex] = new InteractionItem(itemRectangle,
                                                                    isClickable,
                                                                    isHoverable,
                                                                    itemType,
                                                                    itemData);
                }
                else
                {
                    itemPool[itemInsertIndex].Update(itemRectangle,
                                                     isClickable,
                                                     isHoverable,
                                                     itemType,
                                                     itemData);
                }

                itemInsertIndex++; // Increment the index of the pool.
                // Check if need to increase the pool size as soon as we increment the insert index as we have hit the max pool size 
                if (itemInsertIndex >= currentPoolSize)
                {
                    currentPoolSize += PoolExpansionSize;
                    Array.Resize(ref itemPool, currentPoolSize);
                }
            }
        }

        internal void ClearPool()
        {
            lock (lockPool)
            {
                currentPoolSize = 0;
                itemInsertIndex = 0;
                itemPool = null;
            }
        }

        internal int GetCopyOfItems(ref InteractionItem[] itemPoolToPopulate)
        {
            var itemsCount = 0;
            lock (lockPool)
            {
                // Returns 0 and leaves the caller's array as it was when nothing has been added
                // since the last clear or disposal.
                if (itemPool == null)
                {
                    return itemsCount;
                }

                // The caller's array is sized to the pool's capacity, not to the item count, and
                // only the first itemsCount entries are meaningful afterwards.
                if (itemPoolToPopulate.Length != currentPoolSize)
                {
                    Array.Resize(ref itemPoolToPopulate, currentPoolSize);
                }

                itemsCount = itemInsertIndex;

                if (itemsCount > 0)
                {
                    Array.Copy(itemPool, itemPoolToPopulate, itemsCount);
                }
            }

            return itemsCount;
        }

        internal void ResetInsertIndex()
        {
            lock (lockPool)
            {
                itemInsertIndex = 0;
            }
        }
    }
}
