using System;

namespace ZenteRix.Api.Core.System
{
    /// <summary>
    /// Disposes once: <see cref="OnDisposeManagedResources"/> runs on the first Dispose only.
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
            GC.SuppressFinalize(this);
        }

        protected abstract void OnDisposeManagedResources();
    }
}
