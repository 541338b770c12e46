using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.DisplaySetHelper.Signals
{
    /// <summary>
    /// Carries the new data refresh rate, in hertz.
    /// </summary>
    public sealed class UpdateFrequencyHertzChanged : ISignal
    {
        public UpdateFrequencyHertzChanged(double updateFrequencyHertz)
        {
            UpdateFrequencyHertz = updateFrequencyHertz;
        }

        public Guid SignalId => SignalIds.UpdateFrequencyHertzChangedId;

        public double UpdateFrequencyHertz { get; }
    }
}
