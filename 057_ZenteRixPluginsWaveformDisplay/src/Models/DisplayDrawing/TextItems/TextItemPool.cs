/*
 * Keeps TextItem objects in a list that is reused between draws. ResetInsertIndex starts a pass.
 * AddItemToPool updates the item at the insert index, or appends a new one once the index reaches
 * the end of the list. Only the first GetActiveItemCount entries belong to the current pass.
 * GetItems returns the live list rather than a copy, so readers also see entries left over from
 * earlier passes.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.TextItems
{
    internal sealed class TextItemPool : DisposableBase
    {
        private readonly object lockPool;

        private int itemInsertIndex;
        private List<TextItem> itemPool;

        public TextItemPool()
        {
            itemPool = new List<TextItem>();
            lockPool = new object();
        }

        public void AddItemToPool(int x, int y, string displayText, AtlasColor textColour, bool drawBackground)
        {
            lock (lockPool)
            {
                if (itemInsertIndex >= itemPool.Count)
                {
                    var graphicsTextItem = new TextItem(x, y, displayText, textColour, drawBackground);
                    itemPool.Add(graphicsTextItem);
                }
                else
                {
                    itemPool[itemInsertIndex].Update(x, y, displayText, textColour, drawBackground);
                }

                itemInsertIndex++; // Increment the index of the pool.
            }
        }

        public void ClearPool()
        {
            lock (lockPool)
            {
                // Unlike ResetInsertIndex, this drops the item objects themselves, so the next
                // pass allocates new ones.
                itemPool.Clear();
                itemInsertIndex = 0;
            }
        }

        public int GetActiveItemCount()
        {
            return itemInsertIndex;
        }

        public List<TextItem> GetItems()
        {
            return itemPool;
        }

        public void ResetInsertIndex()
        {
            lock (lockPool)
            {
                itemInsertIndex = 0;
            }
        }

        protected override void OnDisposeManagedResources()
        {
            lock (lockPool)
            {
                itemPool = null;
            }
        }
    }
}
