/*
 * Counts how many users hold a scatterplot data set and reports when the last one lets go, so that
 * the buffers can be reused. AddRef raises a count under a lock and returns a disposable token.
 * Disposing that token lowers the count. When the count reaches zero, the set marks itself
 * released and raises Released. Reset clears that mark when the set is handed out again, and
 * Identifier stays the same across reuse.
 */
using ZenteRix.Api.Core.System;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Data
{
    public class ManagedRefCountedScatterplotDataSet : ScatterplotDataSet, IManagedScatterplotDataSet
    {
        /// <summary>
        /// Shared zero-capacity instance. A size of 0 makes the base allocation return early, so
        /// this instance's arrays stay null.
        /// </summary>
        public static readonly IManagedScatterplotDataSet Empty = new ManagedRefCountedScatterplotDataSet(0);

        private readonly object refCountLock = new();

        private long refCount;

        public ManagedRefCountedScatterplotDataSet(int maxNumDataPoints) : base(maxNumDataPoints)
        {
            Identifier = Guid.NewGuid();
        }

        public event EventHandler? Released;

        public Guid Identifier { get; private set; }

        public bool IsReleased { get; private set; }

        /// <summary>
        /// The count only goes down when the returned token is disposed, so each holder keeps its
        /// token for as long as it uses the set.
        /// </summary>
        public IDisposable AddRef()
        {
            lock (refCountLock)
            {
                ++refCount;

                return new Releaser(this);
            }
        }

        public void Reset()
        {
            IsReleased = false;
        }

        /// <summary>
        /// Released is raised after the lock is left, so handlers such as the cache's re-queue run
        /// without holding refCountLock. Example: two AddRef calls give a count of 2. The first
        /// dispose leaves 1 and returns early, and the second reaches 0 and raises the event.
        /// </summary>
        private void Release()
        {
            bool wasLastRef;

            lock (refCountLock)
            {
                --refCount;

                wasLastRef = refCount == 0;
            }

            if (!wasLastRef)
            {
                return;
            }

            IsReleased = true;

            Released?.Invoke(this, EventArgs.Empty);
        }

        private sealed class Releaser : DisposableBase
        {
            private readonly ManagedRefCountedScatterplotDataSet dataSet;

            public Releaser(ManagedRefCountedScatterplotDataSet entryBlocker)
            {
                dataSet = entryBlocker;
            }

            protected override void OnDisposeManagedResources() => dataSet.Release();
        }
    }
}
