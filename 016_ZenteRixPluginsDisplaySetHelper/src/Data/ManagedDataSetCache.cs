/*
 * Pools released data sets for reuse. A request takes a released set from a thread-safe queue,
 * grows it if it is too small and clears its released flag. If the queue is empty, it creates a
 * new set hooked to its Released event. Example: a pooled set of 500 points serves a request for
 * 300 unchanged and is grown to 800 for a request for 800.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Data
{
    using System;
    using System.Collections.Concurrent;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

    public class ManagedDataSetCache : IManagedDataSetCache
    {
        private readonly ConcurrentQueue<ManagedRefCountedDataSet> releasedManagedDataSetItems;

        #region Constructor
        public ManagedDataSetCache()
        {
            releasedManagedDataSetItems = new ConcurrentQueue<ManagedRefCountedDataSet>();
        }
        #endregion
        #region Implementation of IManagedDataSetCache
        public IManagedDataSet GetManagedDataSet(int size)
        {
            if (releasedManagedDataSetItems.TryDequeue(out var dataSet))
            {
                if (dataSet.MaxNumDataPoints < size)
                {
                    dataSet.Realloc(size);
                }
                dataSet.Reset();
            }
            else
            {
                dataSet = new ManagedRefCountedDataSet(size);
                // Only sets created here are hooked, so sets such as the shared empty one are
                // never queued by this cache.
                dataSet.Released += HandleManagedLoadmapDataSetReleased;
            }

            return dataSet;
        }
        #endregion
        #region Private methods
        private void HandleManagedLoadmapDataSetReleased(object sender, EventArgs eventArgs)
        {
            releasedManagedDataSetItems.Enqueue((ManagedRefCountedDataSet)sender);
        }
        #endregion
    }
}
