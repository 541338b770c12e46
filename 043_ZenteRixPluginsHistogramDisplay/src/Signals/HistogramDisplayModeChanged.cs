/*
 * Signal carrying the newly chosen display mode, the value that selects between per-bin and
 * aggregated figures when bins are processed.
 */
using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.HistogramDisplay.Enums;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class HistogramDisplayModeChanged : ISignal
    {
        public Guid SignalId { get; } = SignalIds.HistogramDisplayModeChangedId;
        public HistogramDisplayModeChanged(HistogramDisplayMode payload)
        {
            Mode = payload;
        }
        public HistogramDisplayMode Mode { get; }
    }
}
