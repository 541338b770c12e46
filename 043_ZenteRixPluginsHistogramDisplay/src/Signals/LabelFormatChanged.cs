/*
 * Signal carrying the newly chosen label format, which decides what text each bin label shows or
 * whether the label is hidden.
 */
using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.HistogramDisplay.Enums;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class LabelFormatChanged : ISignal
    {
        public Guid SignalId { get; } = SignalIds.LabelFormatChangedId;
        public LabelFormatChanged(LabelFormat payload)
        {
            LabelFormat = payload;
        }
        public LabelFormat LabelFormat { get; }
    }
}
