/*
 * Signal whose Data payload is the TimeSpan passed in for the update frequency setting.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class UpdateFrequencyHertzChanged : ISignal<TimeSpan>
    {
        public UpdateFrequencyHertzChanged(TimeSpan updateFrequencyHertz)
        {
            Data = updateFrequencyHertz;
        }
        
        public Guid SignalId => SignalIds.UpdateFrequencyHertzChangedId;
        public TimeSpan Data { get; }
    }
}
