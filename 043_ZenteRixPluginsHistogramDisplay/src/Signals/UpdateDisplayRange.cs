/*
 * Signal carrying a new display range. The minimum and maximum are stored as given, with no check
 * that the minimum is below the maximum.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class UpdateDisplayRange : ISignal
    {
        public UpdateDisplayRange(double displayMinimum, double displayMaximum)
        {
            DisplayMinimum = displayMinimum;
            DisplayMaximum = displayMaximum;
        }
        public Guid SignalId => SignalIds.UpdateDisplayRangeId;

        public double DisplayMinimum { get; }
        public double DisplayMaximum { get; }
    }
}
