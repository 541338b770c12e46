using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Carries the new fixed sampling frequency, in hertz.
    /// </summary>
    public sealed class FixedFrequencyHertzChanged : ISignal
    {
        public FixedFrequencyHertzChanged(double frequencyHertz)
        {
            FrequencyHertz = frequencyHertz;
        }

        public Guid SignalId => SignalIds.FixedFrequencyHertzChangedId;

        public double FrequencyHertz { get; }
    }
}
