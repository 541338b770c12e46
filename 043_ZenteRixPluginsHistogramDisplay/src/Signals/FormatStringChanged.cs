/*
 * Signal carrying a new format string, which is stored as given with no check for null or empty.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class FormatStringChanged : ISignal
    {
        public Guid SignalId { get; } = SignalIds.FormatStringChangedId;
        public FormatStringChanged(string payload)
        {
            FormatString = payload;
        }
        public string FormatString { get; }
    }
}
