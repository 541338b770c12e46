/*
 * Signal carrying the composite session container controller that became active. Its SignalId is
 * the shared CompositeSessionContainerChangedId, the same for every instance.
 */
using System;

using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    /// <summary>
    /// Signal that fires when the active study store has changed.
    /// </summary>
    public sealed class CompositeSessionContainerChanged : ISignal
    {
        public CompositeSessionContainerChanged(ICompositeSessionContainerController compositeSessionContainer)
        {
            // Stored as given, so the signal refers to the caller's own controller.
            CompositeSessionContainer = compositeSessionContainer;
        }

        public ICompositeSessionContainerController CompositeSessionContainer { get; }

        public Guid SignalId => SignalIds.CompositeSessionContainerChangedId;
    }
}
