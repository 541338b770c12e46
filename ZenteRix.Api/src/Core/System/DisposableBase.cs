using System;

namespace ZenteRix.Api.Core.System
{
    /// <summary>
    /// Disposes once: <see cref="OnDisposeManagedResources"/> and then
    /// <see cref="OnDisposeUnmanagedResources"/> run on the first Dispose only.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            OnDisposeManagedResources();
            OnDisposeUnmanagedResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer's form: Dispose(false) from a finalizer frees only what
        /// <see cref="OnDisposeUnmanagedResources"/> holds, since managed objects may already be
        /// gone; Dispose(true) is the same as <see cref="Dispose()"/>.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose();
                return;
            }

            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            OnDisposeUnmanagedResources();
        }

        protected abstract void OnDisposeManagedResources();

        /// <summary>
        /// Runs after <see cref="OnDisposeManagedResources"/>, for handles and memory that the
        /// runtime does not free; a class that holds none leaves it as it is.
        /// </summary>
        protected virtual void OnDisposeUnmanagedResources()
        {
        }
    }
}
