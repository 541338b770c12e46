/*
 * Signal carrying whether the Y axis maximum should be set automatically, tagged with its id from
 * SignalIds.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class AutoSetYAxisMaximum : ISignal
    {
        public Guid SignalId { get; } = SignalIds.AutoSetYAxisMaximumId;
        public AutoSetYAxisMaximum(bool payload)
        {
            YAxisMaximumEnabled = payload;
        }
        public bool YAxisMaximumEnabled { get; }
    }
}
