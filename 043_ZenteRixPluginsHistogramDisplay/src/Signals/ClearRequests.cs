/*
 * Payload-free signal asking for requests to be cleared.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class ClearRequests : ISignal
    {
        public Guid SignalId => SignalIds.ClearRequestsId;
    }
}
