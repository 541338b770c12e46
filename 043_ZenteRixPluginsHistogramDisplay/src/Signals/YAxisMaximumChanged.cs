/*
 * Signal carrying a new Y axis maximum as an integer.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class YAxisMaximumChanged : ISignal
    {
        public Guid SignalId { get; } = SignalIds.YAxisMaximumChangedId;
        public YAxisMaximumChanged(int payload)
        {
            YAxisMaximum = payload;
        }
        public int YAxisMaximum { get; }
    }
}
