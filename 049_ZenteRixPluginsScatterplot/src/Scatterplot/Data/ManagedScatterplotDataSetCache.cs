/*
 * Recycles reference-counted data sets. Each set created here subscribes to its own Released
 * event, which pushes it onto a concurrent queue once its last reference is dropped.
 * GetManagedScatterplotDataSet takes from that queue first and only builds a new set when the
 * queue is empty.
 */
using System.Collections.Concurrent;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Data
{
    public class ManagedScatterplotDataSetCache : IManagedScatterplotDataSetCache
    {
        private readonly ConcurrentQueue<ManagedRefCountedScatterplotDataSet> releasedManagedDataSetItems;

        public ManagedScatterplotDataSetCache()
        {
            releasedManagedDataSetItems = new ConcurrentQueue<ManagedRefCountedScatterplotDataSet>();
        }

        public void Clear()
        {
            // Only sets waiting in the queue lose the subscription. Sets currently handed out stay
            // subscribed and are queued again when they are released.
            while (releasedManagedDataSetItems.TryDequeue(out var item))
            {
                item.Released -= HandleManagedScatterplotDataSetReleased;
            }
        }

        public IManagedScatterplotDataSet GetManagedScatterplotDataSet(int size)
        {
            if (releasedManagedDataSetItems.TryDequeue(out var recycledDataSet))
            {
                // A recycled set is only grown, never shrunk, so a larger one is returned as is.
                // Reset clears only IsReleased, so NumDataPoints, IsCompleted and the array
                // contents from the earlier use remain unless a growth replaced the arrays.
                if (recycledDataSet.MaxNumDataPoints < size) 
                    recycledDataSet.Realloc(size);

                recycledDataSet.Reset();
            }
            else
            {
                recycledDataSet = new ManagedRefCountedScatterplotDataSet(size);
                recycledDataSet.Released += HandleManagedScatterplotDataSetReleased;
            }

            return recycledDataSet;
        }

        private void HandleManagedScatterplotDataSetReleased(object? sender, EventArgs eventArgs)
        {
            releasedManagedDataSetItems.Enqueue((ManagedRefCountedScatterplotDataSet) (sender!));
        }
    }
}
