/*
 * Signal carrying a new number of histogram bins, stored without any range check.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class UpdateBinsCount : ISignal
    {
        public UpdateBinsCount(int binsCount)
        {
            BinsCount = binsCount;
        }
        public Guid SignalId => SignalIds.UpdateBinsCountId;

        public int BinsCount { get; }
    }
}
