/*
 * Carries a map from string keys to sets of event ID strings that were masked, and reports the
 * fixed signal ID defined in SignalIds.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.Signals
{
    internal sealed class SelectedEventsMasked : ISignal
    {
        public SelectedEventsMasked(IReadOnlyDictionary<string, ISet<string>> eventIds)
        {
            this.MaskedEventIds = eventIds;
        }

        public IReadOnlyDictionary<string, ISet<string>> MaskedEventIds { get; }

        public Guid SignalId => SignalIds.SelectedEventsMasked;
    }
}
