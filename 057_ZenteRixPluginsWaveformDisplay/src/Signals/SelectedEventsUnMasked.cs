/*
 * Carries a map from string keys to sets of event ID strings that were unmasked, and reports the
 * fixed signal ID defined in SignalIds.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.Signals
{
    internal sealed class SelectedEventsUnMasked : ISignal
    {
        public SelectedEventsUnMasked(IReadOnlyDictionary<string, ISet<string>> eventIds)
        {
            this.UnMaskedEventIds = eventIds;
        }

        public IReadOnlyDictionary<string, ISet<string>> UnMaskedEventIds { get; }

        public Guid SignalId => SignalIds.SelectedEventsUnMasked;
    }
}
