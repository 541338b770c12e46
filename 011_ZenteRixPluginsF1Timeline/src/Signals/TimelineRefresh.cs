/*
 * Signal that implements ISignal directly, carrying one composite session controller and reporting
 * the fixed TimelineRefreshId from SignalIds as its SignalId.
 */
using System;

using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.F1Timeline.Signals
{
    public sealed class TimelineRefresh : ISignal
    {
        public TimelineRefresh(ICompositeSessionController compositeSessionController)
        {
            CompositeSessionController = compositeSessionController;
        }

        public ICompositeSessionController CompositeSessionController { get; }
        public Guid SignalId => SignalIds.TimelineRefreshId;
    }
}
