/*
 * Payload-free signal asking for the histogram data to be refreshed.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class RequestDataRefresh : ISignal
    {
        public Guid SignalId => SignalIds.RequestDataRefreshId;
    }
}
