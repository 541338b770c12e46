/*
 * Immutable signal that carries a new update frequency in hertz. Its SignalId comes from
 * SignalIds, so every instance reports the same identifier.
 */
using ZenteRix.Api.Core.Signals;
using System;

namespace ZenteRix.Plugins.BarDisplay.Signals
{
    public sealed class UpdateFrequencyHertzChanged : ISignal
    {
        public UpdateFrequencyHertzChanged(double updateFrequencyHertz)
        {
            this.UpdateFrequencyHertz = updateFrequencyHertz;
        }

        public Guid SignalId => SignalIds.UpdateFrequencyHertzChangedId;

        public double UpdateFrequencyHertz { get; }
    }
}
