/*
 * Signal asking for the histogram with the given instance identifier to be removed.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class RemoveHistogramRequested : ISignal
    {
        public RemoveHistogramRequested(Guid instanceIdentifier)
        {
            InstanceIdentifier = instanceIdentifier;
        }

        public Guid InstanceIdentifier { get; }
        public Guid SignalId => SignalIds.RemoveHistogramRequestedId;
    }
}
