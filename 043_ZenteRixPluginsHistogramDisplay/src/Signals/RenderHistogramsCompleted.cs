/*
 * Payload-free signal announcing that histogram rendering has completed.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class RenderHistogramsCompleted : ISignal
    {
        public Guid SignalId => SignalIds.RenderHistogramsCompletedId;
    }
}
