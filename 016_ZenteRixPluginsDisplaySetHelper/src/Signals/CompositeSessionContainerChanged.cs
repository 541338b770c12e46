using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Carries the session container the data controller reads from next.
    /// </summary>
    public sealed class CompositeSessionContainerChanged : ISignal
    {
        /// <summary>
        /// The container is stored as given, with no null check. Every receiver reads the same
        /// instance.
        /// </summary>
        public CompositeSessionContainerChanged(ICompositeSessionContainerController compositeSessionContainer)
        {
            CompositeSessionContainer = compositeSessionContainer;
        }

        /// <summary>
        /// Queues dispatch on this id, not on the type.
        /// </summary>
        public Guid SignalId => SignalIds.CompositeSessionContainerChangedId;

        public ICompositeSessionContainerController CompositeSessionContainer { get; }
    }
}
