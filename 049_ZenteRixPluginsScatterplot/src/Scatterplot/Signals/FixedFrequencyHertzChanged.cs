/*
 * Carries a new fixed frequency in hertz as an immutable ISignal identified by
 * FixedFrequencyHertzChangedId.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    internal sealed class FixedFrequencyHertzChanged : ISignal
    {
        public FixedFrequencyHertzChanged(double frequencyHertz)
        {
            // Stored unchecked, so zero, negative or NaN values reach receivers as given.
            FrequencyHertz = frequencyHertz;
        }

        #region ISignal Members

        public Guid SignalId
        {
            get { return SignalIds.FixedFrequencyHertzChangedId; }
        }

        #endregion

        public double FrequencyHertz { get; }
    }
}
