using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Event data carrying the composite session container controller the event concerns.
    /// </summary>
    public sealed class CompositeSessionContainerControllerEventArgs : EventArgs
    {
        public CompositeSessionContainerControllerEventArgs(ICompositeSessionContainerController compositeSessionContainer)
        {
            CompositeSessionContainer = compositeSessionContainer;
        }

        public ICompositeSessionContainerController CompositeSessionContainer { get; }
    }
}
