/*
 * Adds reference counting to a data set. AddRef increments a counter under a lock and returns a
 * handle; disposing that handle decrements it. When the count reaches zero, the set is flagged
 * released and raises Released outside the lock, which lets a pool take it back. Reset clears the
 * flag when the set is handed out again.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Data
{
    using System;
    using ZenteRix.Api.Core.System;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

    public class ManagedRefCountedDataSet : DataSet, IManagedDataSet
    {
        #region Member Variables
        private readonly object refCountLock = new object();
        #endregion
        #region Public Events
        public event EventHandler Released;
        #endregion
        #region Constructor
        public ManagedRefCountedDataSet(int maxNumDataPoints) : base(maxNumDataPoints)
        {
            Identifier = Guid.NewGuid();
        }
        #endregion
        #region Implementation of IManagedDataSet
        public Guid Identifier { get; }

        public bool IsReleased { get; private set; }

        public IDisposable AddRef()
        {
            lock (refCountLock)
            {
                ++RefCount;
                return new Releaser(this);
            }
        }

        public void Reset()
        {
            IsReleased = false;
        }
        #endregion
        #region Private methods
        private void Release()
        {
            bool noRefs;

            lock (refCountLock)
            {
                --RefCount;
                noRefs = RefCount == 0;
            }

            if (!noRefs)
            {
                return;
            }

            IsReleased = true;

            // Handlers run on the thread that disposed the last handle.
            Released?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region Private properties
        private long RefCount { get; set; }
        #endregion
        #region Public fields
        /// <summary>
        /// Capacity zero and shared by every caller needing an empty result; no pool creates it, so
        /// it is never hooked for return to one.
        /// </summary>
        public static readonly IManagedDataSet Empty = new ManagedRefCountedDataSet(0);
        #endregion
        #region Private classes
        private sealed class Releaser : DisposableBase
        {
            private readonly ManagedRefCountedDataSet dataSet;

            public Releaser([JetBrains.Annotations.NotNull] ManagedRefCountedDataSet entryBlocker)
            {
                dataSet = entryBlocker;
            }

            protected override void OnDisposeManagedResources()
            {
                dataSet.Release();
            }
        }
        #endregion
    }
}
