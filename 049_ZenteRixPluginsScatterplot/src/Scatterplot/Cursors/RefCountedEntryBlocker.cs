/*
 * Counts open entries with an atomic counter. Enter increments it and returns a handle whose
 * disposal decrements it. Blocked is true while any handle is undisposed, so nested or overlapping
 * entries keep it blocked until the last one ends.
 */
using System;
using System.Threading;
using ZenteRix.Api.Core.System;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Cursors
{
    public class RefCountedEntryBlocker
    {
        private int refCount;

        public bool Blocked => refCount > 0;

        public IDisposable Enter()
        {
            Interlocked.Increment(ref refCount);
            return new Unblocker(this);
        }

        #region Nested Classes

        private sealed class Unblocker : DisposableBase
        {
            private readonly RefCountedEntryBlocker entryBlocker;

            public Unblocker(RefCountedEntryBlocker entryBlocker)
            {
                this.entryBlocker = entryBlocker;
            }

            protected override void OnDisposeManagedResources()
            {
                Interlocked.Decrement(ref entryBlocker.refCount);
            }
        }

        #endregion
    }
}
