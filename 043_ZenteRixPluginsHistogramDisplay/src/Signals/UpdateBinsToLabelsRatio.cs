/*
 * Signal carrying a new integer ratio between bins and labels, stored as given.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class UpdateBinsToLabelsRatio : ISignal
    {
        public Guid SignalId { get; } = SignalIds.UpdateBinsToLabelsRatioId;
        public UpdateBinsToLabelsRatio(int payload)
        {
            Ratio = payload;
        }
        public int Ratio { get; }
    }
}
