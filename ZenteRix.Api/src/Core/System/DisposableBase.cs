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
