using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// An object that tells when it is disposed.
    /// </summary>
    public interface INotifyOfDisposal
    {
        event EventHandler Disposed;
    }
}
