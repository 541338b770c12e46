/*
 * Signal asking to switch the histogram identified by InstanceIdentifier on or off, as given by
 * Enabled.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class EnableHistogramRequested : ISignal
    {
        public EnableHistogramRequested(Guid instanceIdentifier, bool enabled)
        {
            InstanceIdentifier = instanceIdentifier;
            Enabled = enabled;
        }

        public bool Enabled { get; }
        public Guid InstanceIdentifier { get; }
        public Guid SignalId => SignalIds.EnableHistogramRequestedId;
    }
}
