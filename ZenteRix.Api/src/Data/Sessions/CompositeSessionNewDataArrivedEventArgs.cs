using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A loaded composite session received new data (its end time moved on).
    /// </summary>
    public sealed class CompositeSessionNewDataArrivedEventArgs : EventArgs
    {
        public CompositeSessionNewDataArrivedEventArgs(ICompositeSessionController compositeSessionController)
        {
            CompositeSessionController = compositeSessionController;
        }

        public ICompositeSessionController CompositeSessionController { get; }
    }
}
