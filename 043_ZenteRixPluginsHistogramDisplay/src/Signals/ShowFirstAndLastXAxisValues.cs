/*
 * Signal carrying whether the first and last X axis values should be shown.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class ShowFirstAndLastXAxisValues : ISignal
    {
        public Guid SignalId { get; } = SignalIds.ShowFirstAndLastXAxisValuesId;
        public ShowFirstAndLastXAxisValues(bool payload)
        {
            ShowFirstAndLast = payload;
        }
        public bool ShowFirstAndLast { get; }
    }
}
