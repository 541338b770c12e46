/*
 * Signal carrying whether the Y axis should show percentages instead of values, the same flag that
 * series processing and labels switch on.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class ShowYAxisAsPercentage : ISignal
    {
        public Guid SignalId { get; } = SignalIds.ShowYAxisAsPercentageId;
        public ShowYAxisAsPercentage(bool payload)
        {
            ShowPercentage = payload;
        }
        public bool ShowPercentage { get; }
    }
}
